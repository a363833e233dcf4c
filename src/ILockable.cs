/// <summary>
/// Something that opens behind the parental gate; KidLock reports the gate's answer to it.
/// </summary>
public interface ILockable
{
    void AccessGranted();
    void AccessDenied();
}
