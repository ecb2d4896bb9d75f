/*
 * Releasing P glides the spawner to a fixed local spot, switches it to idle when it arrives, sets
 * every center animator's state to 1 and fades the listed renderers in. The fade swaps the
 * renderers to a private copy of the stealth material and tweens its _Stealth from 0.9 to 0.35. It
 * then restores the normal material.
 */
using DG.Tweening;
using UnityEngine;

public class FinalTrailerScene : MonoBehaviour
{
    [SerializeField]
    private Material stelsMaterial;
    [SerializeField]
    private Material normMaterial;
    [SerializeField]
    private Renderer[] renderers;
    [SerializeField]
    private Animator[] centerAnimator;
    [SerializeField]
    private Animation zergAnim;
    [SerializeField]
    private Transform zergTransform;

    private Material InvisibleMaterial;
    private Tweener spawnTweener;

    [SerializeField]
    private float SpawnTime = 1;
    protected const float visibleStealth = 0.35f;
    protected const float invisibleStealth = 0.9f;

    

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.P))
        {
            MoveZerg();
            Spawn();
            ActivateRobot();
        }
    }

    private void MoveZerg()
    {
        // Doubles the loop clip's playback speed for the move; the idle clip starts only when the
        // move tween completes.
        zergAnim["SpawnerMove_loop"].speed = 2;
        zergTransform.DOLocalMove(new Vector3(1.75f, 0, 1.45f), SpawnTime).OnComplete(() =>
        {
            zergAnim.Play("SpawnerIdle");
        });
    }

    private void ActivateRobot()
    {
        foreach (var animator in centerAnimator)
        {
            animator.SetInteger("state", 1);
        }
    }

    private void Spawn()
    {
        if (InvisibleMaterial == null)
        {
            // The material is copied once and reused, so tweening _Stealth leaves the
            // stelsMaterial asset unchanged.
            InvisibleMaterial = Instantiate(stelsMaterial);
        }
        TweenInvisible(false, SpawnTime);

        if (spawnTweener != null)
        {
            spawnTweener.onComplete += () => SetMaterial(normMaterial);
        }
    }

    protected void TweenInvisible(bool invisible, float time)
    {
        if (invisible)
        {
            InvisibleMaterial.SetFloat("_Stealth", visibleStealth);
            spawnTweener =
                InvisibleMaterial.DOFloat(invisibleStealth, "_Stealth", SpawnTime)
                    .SetEase(Ease.Linear)
                    .SetDelay(time - SpawnTime)
                    .OnStart(() => SetMaterial(InvisibleMaterial));
        }
        else
        {
            InvisibleMaterial.SetFloat("_Stealth", invisibleStealth);
            // The delay is time minus SpawnTime, so it is zero when Spawn passes SpawnTime.
            // OnStart swaps the renderers to the copy only when the tween actually begins.
            spawnTweener =
                InvisibleMaterial.DOFloat(visibleStealth, "_Stealth", SpawnTime)
                    .SetEase(Ease.Linear)
                    .SetDelay(time - SpawnTime)
                    .OnStart(() => SetMaterial(InvisibleMaterial));
        }
        InvisibleMaterial.EnableKeyword("_Stealth");
    }

    protected void SetMaterial(Material mat)
    {
        foreach (Renderer re in renderers)
        {
            re.sharedMaterial = mat;
        }
    }
}
