/*
 * After the "game_start" message, enables the animator and copies Goal's position onto Target
 * every frame; before that it does nothing. Awake also removes any NavMeshObstacle from Target.
 */
using UnityEngine;
public class MoveObjectScript : MonoBehaviour {
   

    [SerializeField] private Transform Goal; 
    [SerializeField] private Transform Target;
    [SerializeField] private Animator anim;
    bool isStart;
    private void Awake()
    {
        Messenger.AddListener("game_start", StartGame );
        Destroy(Target.GetComponent<UnityEngine.AI.NavMeshObstacle>());
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("game_start", StartGame);
    }


    void StartGame()
    {
        isStart = true;
        anim.enabled = true;
    }

    /// <summary>
    /// LateUpdate runs after the animator has been evaluated, so Target gets Goal's final position
    /// for the frame.
    /// </summary>
    void LateUpdate () {
        if (isStart == false)
        {
            return;
        }
        if (Goal.position != Target.position)
        {
            Target.position = Goal.position;
        }
	}
}
