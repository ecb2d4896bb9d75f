/*
 * Animates the healer tower on each Ready event. It turns the attack point toward the heal target
 * and applies the heal when the turn finishes. It then turns back while a beam and a buff effect
 * play on the target.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TeranHealerVisual : MonoBehaviour
{
    [SerializeField]
    private TeranHealer healer;
    [SerializeField]
    private GameObject attackPoint;
    [SerializeField]
    private LineRenderer line;
    [SerializeField]
    private ParticleSystem buff;
    [SerializeField]
    private ParticleSystem core;
    Tweener tweener;
    Coroutine cr;
    float duration = 1f;

    private void Awake()
    {
        healer.Ready += HealTarget;
        core.Stop();
        line.gameObject.SetActive(false);
        buff.Stop();
    }

    void OnDestroy()
    {
        // The tweener stays unset if no heal was ever started.
        if (tweener != null)
            tweener.Complete();
        healer.Ready -= HealTarget;
        if (cr != null)
            StopCoroutine(cr);
    }

    public void HealTarget()
    {
        if (healer.targetToHeal != null)
        {
            core.Play();
            // The target is flattened to this object's height so the turn stays horizontal; the
            // heal waits for this tween to finish.
            tweener = attackPoint.transform.DOLookAt(new Vector3(healer.targetToHeal.Position.x, transform.position.y, healer.targetToHeal.Position.z), duration)
            .OnComplete(() =>
            {
                HealUnit();
                tweener = attackPoint.transform.DOLocalRotate(Vector3.zero, duration);
            });
        }
    }

    IEnumerator DrawLine()
    {
        line.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        line.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Refreshes the beam end each frame so it tracks a moving target 1 unit above its position
        // while the line is shown.
        if (line.gameObject.activeInHierarchy && healer.targetToHeal != null)
            line.SetPosition(1, new Vector3(healer.targetToHeal.Position.x, healer.targetToHeal.Position.y + 1f, healer.targetToHeal.Position.z));
    }

    void HealUnit()
    {
        // An inactive object cannot start coroutines, so the heal and its effects are skipped
        // entirely.
        if (!gameObject.activeInHierarchy)
            return;
        healer.HealUnit();
        line.SetPosition(0, core.transform.position);
        line.SetPosition(1, new Vector3(healer.targetToHeal.Position.x, healer.targetToHeal.Position.y + 1f, healer.targetToHeal.Position.z));
        // The buff particles are reparented to the target so they follow it.
        buff.transform.parent = healer.targetToHeal.transform;
        buff.transform.position = healer.targetToHeal.Position;
        buff.Play();
        core.Stop();
        cr = StartCoroutine(DrawLine());
    }
}
