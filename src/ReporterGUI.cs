/*
 * Forwards each OnGUI call to the Reporter on the same GameObject, which is looked up once in
 * Awake.
 */
using UnityEngine;
 
public class ReporterGUI : MonoBehaviour {
    private Reporter reporter;
 
    void Awake() {
        reporter = gameObject.GetComponent<Reporter>();
    }
 
    void OnGUI(){
        reporter.OnGUIDraw();
    }
}
