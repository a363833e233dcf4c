/// <summary>
/// Collider kinds set on ObjectType; Box claims only Holder colliders.
/// </summary>
public enum ColliderType
{
    Undefined,
    Holder,
    SittingPlace,
    CharactersTable,
    Car,
    Glass,
    Water,
    Bed,
    TriggerArea
}
