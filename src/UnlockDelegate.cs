/// <summary>
/// Called by the parental gate (KidLock2) when access is granted or denied.
/// </summary>
public delegate void UnlockDelegate();
