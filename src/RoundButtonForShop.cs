/*
 * Shop button that is opaque and animated when active and half transparent when inactive.
 */
using UnityEngine;

public class RoundButtonForShop : MonoBehaviour
{
    [SerializeField]
    private Animator myAnimator;

    [SerializeField]
    private UISprite image;

    private const string animString = "Activate";

    public void Activate(bool activate)
    {
        image.alpha = activate ? 1f : 0.5f;
        myAnimator.SetBool(animString, activate);
    }
}
