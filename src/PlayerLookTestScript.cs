/*
 * Moves the object each frame from the horizontal and vertical input axes, at a fixed speed per
 * second.
 */
using UnityEngine;

public class PlayerLookTestScript : MonoBehaviour
{
    public float speed;
    public Vector3 MyMove;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        MoveInput();
    }

    void MoveInput()
    {
        float x = Input.GetAxis("Horizontal");
        float y = Input.GetAxis("Vertical");
        // The horizontal axis moves along forward, and the vertical axis moves along negative
        // right.
        MyMove = x * transform.forward - y * transform.right; 

        // Normalizing keeps diagonal input from moving faster than a single axis.
        MyMove.Normalize();
        transform.position += MyMove * speed * Time.deltaTime;
     }
}
