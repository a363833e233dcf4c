using UnityEngine;

public class Cloud : MonoBehaviour {
    public  float speed = 0.1f;
    public float maxX = 13.3f;
    public float minX = -6.36f;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Speed is in world units per second, scaled by frame time.
        transform.position += new Vector3( Time.deltaTime * speed,0,0);

        // Only the right edge is checked, so a negative speed drifts left forever without
        // wrapping.
        if (transform.position.x > maxX) {
            transform.position = new Vector3(minX,transform.position.y,transform.position.z);
        }

	}
}
