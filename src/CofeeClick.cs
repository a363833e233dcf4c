/*
 * A press on this object calls TestTurnOn on the assigned CoffeMashine; both kinds of release do
 * nothing.
 */
using UnityEngine;

public class CofeeClick : MonoBehaviour , IClickable {
    public CoffeMashine jm;

    void IClickable.Press(TouchInfo ti) {
       

        jm.TestTurnOn();
    }

    void IClickable.Release(TouchInfo ti) {
       
    }

    void IClickable.ReleaseOutside(TouchInfo ti) {
      
    }
}
