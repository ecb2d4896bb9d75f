// Stand-in for the standard-assets CharacterMotor: holds the input its controller sets; it does not move the character.
using UnityEngine;

public class CharacterMotor : MonoBehaviour
{
    public Vector3 inputMoveDirection;
    public bool inputJump;
}
