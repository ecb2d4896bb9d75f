/*
 * Skill button with the same active look as the shop button, plus a lock that shows a lock icon.
 */
using UnityEngine;

public class RoundButtonForSkill : MonoBehaviour
{
    [SerializeField]
    private Animator myAnimator;

    [SerializeField]
    private UISprite icon;

    [SerializeField]
    private UISprite lockIcon;

    [SerializeField]
    private Collider myCollider;

    private const string animString = "Activate";

    public void SetLock(bool isLock)
    {
        // Disabling the collider is what blocks clicks on a locked skill.
        myCollider.enabled = !isLock;
        lockIcon.gameObject.SetActive(isLock);
    }


    public void Activate(bool activate)
    {
        icon.alpha = activate ? 1f : 0.5f;
        myAnimator.SetBool(animString, activate);
    }
}
