/*
 * A test agent that walks back and forth between two points. It flips direction whenever it is
 * within stopping distance and its path is not partial.
 */
using UnityEngine;
using UnityEngine.AI;

public class TestNavigationCharacter : MonoBehaviour 
{
    public Transform start;
    public Transform end;
    public NavMeshAgent agent;
    public bool side;
    public bool complite;

    void Start() 
    {
    }

    void Update()
    {
        if (agent.remainingDistance <= agent.stoppingDistance && agent.pathStatus != NavMeshPathStatus.PathPartial)
        {
            side = !side;
        }
        // The destination is set again every frame, following any movement of the start or end
        // transforms.
        agent.destination = side == true ? end.position : start.position;     
    }
}
