/*
 * Animates fire sprites that flicker and grow when fed. Each sprite eases toward its original
 * scale times a random factor times the shared size, and picks a new factor once it is within 0.1
 * of that target. Items dropped into the Box raise the size by 0.5, up to maxSize, and are
 * deactivated; otherwise the size shrinks slowly toward 0.4.
 */
using UnityEngine;

public class Fire : MonoBehaviour {

    public GameObject[] fires;
    Vector3[] scales;
    float[] nextscales;

    public Box box;
    public float size = 1;
    public float maxSize = 1f;
	void Start () {
	    scales = new Vector3[fires.Length];
        nextscales = new float[fires.Length];
	    for (int i = 0; i < fires.Length; i++)
	    {
	        scales[i] = fires[i].transform.localScale;
	        nextscales[i] = Random.Range(0.8f, 1.2f);
	    }
	    box = GetComponent<Box>();
        box.OnItemDroped += box_OnItemDroped;
	    box.destinationRotation = new Vector3(0,0, Random.Range(-30,30));
	}

    void box_OnItemDroped(Dragable item)
    {
        print("drop");
        // Example: size 0.6 with maxSize 1 becomes 1.1 and is then clamped to 1.
        size += 0.5f;
        if (size > maxSize) {
            size = maxSize; 
        }
        box.destinationRotation = new Vector3(0, 0, Random.Range(-30, 30));
        item.active = false;
    }

	// Update is called once per frame
	void Update () {
	    for (int i = 0; i < fires.Length; i++)
	    {
            fires[i].transform.localScale = Vector3.Lerp(fires[i].transform.localScale, scales[i]*nextscales[i]*size, Time.deltaTime*5);
	        if ((fires[i].transform.localScale - scales[i]*nextscales[i]*size).magnitude < 0.1f) {
	            nextscales[i] = Random.Range(0.7f, 1.3f);
	        }
	    }
        if (size > 0.4f) {
            // At 0.05 per second, shrinking from 1 to 0.4 takes about 12 seconds.
            size -= Time.deltaTime*0.05f;
        }
	}
}
