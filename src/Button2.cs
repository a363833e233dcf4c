using UnityEngine;

/// <summary>
/// A button whose action sends methodName to target.
/// </summary>
public class Button2 : MonoBehaviour
{
    public GameObject target;
    public string methodName;

    public void OnPressAction()
    {
        target.SendMessage(methodName);
    }
}
