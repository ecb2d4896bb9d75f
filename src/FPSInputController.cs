/*
 * Each frame, turns the horizontal and vertical axis input into a movement direction for the
 * CharacterMotor, rotated by this object's facing, and passes on the jump button state.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterMotor))]
[AddComponentMenu("Character/FPS Input Controller")]
public class FPSInputController : MonoBehaviour {

	private CharacterMotor motor;

	void Awake ()
	{
		motor = GetComponent<CharacterMotor>();
	}
	
	void Update ()
	{

		Vector3 directionVector = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		
		if (directionVector != Vector3.zero) {

			float directionLength = directionVector.magnitude;

			directionVector = directionVector / directionLength;
			
			directionLength = Mathf.Min(1, directionLength);

			// Squaring the clamped length gives finer control near centre, e.g. 0.5 becomes 0.25;
			// a diagonal of about 1.41 clamps to 1.
			directionLength = directionLength * directionLength;

			directionVector = directionVector * directionLength;

		}
		
		motor.inputMoveDirection = transform.rotation * directionVector;

		motor.inputJump = Input.GetButton("Jump");

	}
}
