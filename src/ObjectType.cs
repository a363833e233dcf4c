using UnityEngine;

//! what a collider is for drops
public class ObjectType : MonoBehaviour
{
    public ColliderType type;
}
