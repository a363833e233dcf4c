/// <summary>
/// Item tags passed to IHolder.CompareTag; Box and Chair ignore them.
/// </summary>
public enum ItemTag
{
    rotateVerticalOnPickup,
    rotateCCForSpill
}
