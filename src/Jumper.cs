/*
 * Launches the rigidbody straight up at jumpHeight speed, first on the opening physics step and
 * again whenever its vertical velocity reads exactly zero.
 */
using UnityEngine;

/// <summary>
/// Make the attached rigidbody jump at a set height.
/// </summary>
[RequireComponent (typeof(Rigidbody))]
public class Jumper : MonoBehaviour {
	public float jumpHeight = 12f;
	private bool grounded = true;


	void FixedUpdate() 
	{
		if ( ! grounded) 
		{
			if (GetComponent<Rigidbody>().velocity.y == 0f) 
			{
				grounded = true;
            }
		}
		
		if (grounded) 
		{
            // Setting the whole velocity also zeroes any horizontal motion.
            GetComponent<Rigidbody>().velocity = new Vector3(0f, jumpHeight, 0f);
			grounded = false;
		}
	}
}
