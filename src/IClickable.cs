//! something in the house that takes taps (Moving hands them on)
public interface IClickable
{
    void Press(TouchInfo ti);
    void Release(TouchInfo ti);
    void ReleaseOutside(TouchInfo ti);
}
