/*
 * Forwards a press on this object to the linked juice machine, which starts a one-second pour;
 * releases do nothing.
 */
using UnityEngine;

public class JuiceMashineClick : MonoBehaviour, IClickable
{
    public JuiceMachine jm;

    void IClickable.Press(TouchInfo ti)
    {
        jm.TurnOn(1f);
    }

    void IClickable.Release(TouchInfo ti)
    {
    }

    void IClickable.ReleaseOutside(TouchInfo ti)
    {
    }
}
