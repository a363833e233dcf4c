// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): state only, no
// rendering; a Button's onClick is invoked by the host (the example's `click` command).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// These components hold state only and draw nothing, and a UnityEvent holds only listeners
    /// added in code, never ones set up in the Editor.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public partial class UnityEvent
    {
        [System.NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        public bool IsActive() => isActiveAndEnabled;
    }

    public partial class Text : Graphic
    {
        public string text = string.Empty;
    }

    public partial class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public partial class RawImage : Graphic
    {
        public Texture2D texture;
    }

    public partial class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public partial class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public partial class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }
}
