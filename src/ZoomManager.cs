using UnityEngine;

//! zooms the house camera on a floor
public class ZoomManager : MonoBehaviour
{
    public float zoomedSize = 3.4f;         //! main camera's orthographicSize zoomed in
    private float normalSize;
    private Camera cam;

    void Start()
    {
        cam = Camera.main;
        normalSize = cam.orthographicSize;
    }

    //! zooms in on (or back out from) the floor whose line is at y, then lets Moving rescale
    public void Zoom(bool zoomIn, float y)
    {
        cam.orthographicSize = zoomIn ? zoomedSize : normalSize;
        Vector3 p = cam.transform.position;
        p.y = y;
        cam.transform.position = p;
        Moving.instance.Zoom();
    }
}
