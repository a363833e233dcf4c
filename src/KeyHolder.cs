using UnityEngine;

public class KeyHolder : MonoBehaviour {
   
    Box box;
    // Use this for initialization
    void Start () {
        box = GetComponent<Box>();
        box.OnItemStartDroping += Box_OnItemStartDroping;
	}

    private void Box_OnItemStartDroping(Dragable item)
    {
        // Rotation to 90 degrees on Z starts as the drop begins, over half a second.
        iTween.RotateTo(item.gameObject, new Vector3(0, 0, 90), 0.5f);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
