/*
 * Carries one touch or mouse sample per frame: finger id, world and screen positions, phase, and a
 * 2D point set for dragged objects.
 */
using UnityEngine;

//! \file
//! Touch keeping information struct
public class TouchInfo {
	
	public int fingerId;
	public Vector3 position;
	public Vector2 position2D;

	public TouchPhase phase;
	public GameObject touchGizmo;
	public Vector3 touchPosition;
	public bool overlaping = true;
	
	public TouchInfo ()
	{
		
	}
	
	public void create (int touchFingerId, Vector3 touchPosition, TouchPhase touchPhase)
	{
		fingerId = touchFingerId;
		position = touchPosition;
		phase = touchPhase;
	}
}
