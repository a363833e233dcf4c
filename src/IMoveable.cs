using UnityEngine;

//! something that carries what rides on it
public interface IMoveable
{
    void Move();
    void SetFloor(Rect area);
}
