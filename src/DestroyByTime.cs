/*
 * Schedules its own object's destruction once, in Start, using lifetime as the delay in seconds.
 */
using UnityEngine;

/// <summary>
/// Destroy the game object after the given lifetime has ellapsed. If no lifetime is given the 
/// game object will be destroyed immediately.
/// </summary>
public class DestroyByTime : MonoBehaviour {

	public float lifetime;

	void Start() 
	{
		Destroy(this.gameObject, lifetime);
	}
}
