using UnityEngine;

/// <summary>
/// This script ensures that additional cameras don't trigger events that exist only for the main camera.
/// </summary>

[RequireComponent(typeof(Camera))]
public class EventMask : MonoBehaviour
{
	void Start ()
	{
		// An event mask of zero means this camera sends no input events.
		camera.eventMask = 0;
	}
}
