/*
 * Moves a water-flow object between a resting pose and a pouring pose, and fills a glass while it
 * pours. Dropping an item into the child Box starts the flow and records the item's Glass. While
 * the flow is on, the glass gets fluid each frame until its amount passes 0.98, which stops the
 * flow; removing the item stops it too. StartFlow and StopFlow tween position and vertical scale
 * over half a second, while StartStop snaps between the two poses at once.
 */
using AdvancedInspector;
using UnityEngine;

public class CoffeMashine : MonoBehaviour
{
	public GameObject waterflow;
    public Vector3 defpos;
    public Vector3 endpos;
    public float defScale;
    public float endScale;
    public Color32 color;

    public float filled;

    private bool started;
    public AudioSource audioS;
    public Glass glass;

    private void Start()
    {
    	Box box = GetComponentInChildren<Box>();
    	box.OnItemDroped += onDropped;
    	box.OnItemRemoved += onRemoved;
    	// Captured once at startup, this world position is where StopFlow and StartStop return the
    	// flow.
    	defpos = waterflow.transform.position;
    }

    void Update() {
    if (started && glass != null) {
        if (glass.getAmount() > 0.98f) {
        	StopFlow();
        }
        else {
            // Pours one unit of color per frame, so the fill speed depends on the frame rate.
            glass.pourFluid(1, color); 
        }
    }
    }

    private void onRemoved(Dragable drg)
	{
	    if (started) {
	    	StopFlow();
	    }
    	glass = null;
	}

    private void onDropped(Dragable drg)
	{
        StartFlow();
        
        glass = drg.gameObject.GetComponent<Glass>();
	}

	public void TestTurnOn()
	{
        StartFlow();
        
        // Cancelling first makes repeated test presses restart the two-second timer instead of
        // queuing several StopFlow calls.
        CancelInvoke("StopFlow");
        Invoke("StopFlow", 2f);
	}

	void StartFlow()
	{
        started = true;
        // Stopping running tweens first keeps a half-finished move or scale from competing with
        // the new one.
        iTween.Stop(waterflow);
	    iTween.MoveTo(waterflow, transform.position + endpos + new Vector3(0, 0.05f, 0), 0.5f);
    	iTween.ScaleTo(waterflow, new Vector3(1,endScale,1), 0.5f);
        audioS.Play();
	}

	void StopFlow() {
        started = false;
        iTween.Stop(waterflow);
	 	iTween.MoveTo(waterflow, defpos, 0.5f);
    	iTween.ScaleTo(waterflow, new Vector3(1, defScale, 1), 0.5f);
	}

	[Inspect]
	public void StartStop() {
	    if (!started) {
    		waterflow.transform.position = transform.position+ endpos;
    		waterflow.transform.localScale = new Vector3(1, endScale, 1);
    	}
    	else {
    		waterflow.transform.position = defpos;
    		waterflow.transform.localScale = new Vector3(1, defScale, 1);
    	}
    	started = !started;
	}

}
