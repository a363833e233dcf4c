using UnityEngine;

public class Playcecorded : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
        Button button = GetComponent<Button>();
        // This only subscribes to the release event; the handler is empty.
        button.OnRelease += Button_OnRelease;
    }

    private void Button_OnRelease(TouchInfo touchInfo)
    {
    }

    // Update is called once per frame
    void Update () {
		
	}

}
