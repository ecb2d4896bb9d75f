/*
 * At Start, sets the Rigidbody's velocity to ejectspeed along the object's local forward axis in
 * world space.
 */
using UnityEngine;

public class MissilePropell : MonoBehaviour {

	public Rigidbody missile;

	public float ejectspeed;

	private Vector3 direction;

	void Start ()
	 
	{

		missile = gameObject.GetComponent<Rigidbody>();

		direction = new Vector3(0,0,1) * ejectspeed;

		missile.velocity = missile.transform.TransformDirection(direction);

	}

}
