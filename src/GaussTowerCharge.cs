/*
 * Plays a tower charge-up over a given time by growing two objects and running sparks. Charge
 * cancels any running tweens, resets both scales and starts the coroutine. The coroutine waits a
 * third of the time, then tweens both objects to half scale over the remaining two thirds,
 * stopping the sparks just before that ends.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class GaussTowerCharge : MonoBehaviour
{
    [SerializeField] private ParticleSystem sparks;
    [SerializeField] private GameObject o1;
    [SerializeField] private GameObject o2;

    private DG.Tweening.Tweener o1Tweener;
    private DG.Tweening.Tweener o2Tweener;

    public void Activate(bool activate)
    {
        gameObject.SetActive(activate);
    }
    public void Charge(float time)
    {
        // Running tweens are killed so a new charge restarts from the small scale instead of
        // fighting the old animation.
        if (o1Tweener != null && o1Tweener.active && !o1Tweener.IsComplete())
        {
            o1Tweener.Kill();
            o2Tweener.Kill();
            sparks.Stop();
        }

        o1.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        o2.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        StartCoroutine(ChargeCorotine(time));
    }

    private IEnumerator ChargeCorotine(float time)
    {
        // With time = 3 this waits 1 s, grows the objects over 2 s and stops the sparks after 1.99
        // s.
        yield return new WaitForSeconds(time / 3);
        sparks.Play();
        // The kill callback clears the reference, so Charge treats a killed tween as finished.
        o1Tweener = o1.transform.DOScale(0.5f * Vector3.one, time - (time / 3))
            .OnKill(() => { o1Tweener = null; })
            .OnKill(() => { o1Tweener = null; });

        o2Tweener = o2.transform.DOScale(0.5f * Vector3.one, time - (time / 3))
            .OnKill(() => { o2Tweener = null; })
            .OnKill(() => { o2Tweener = null; });

        yield return new WaitForSeconds(time - (time / 3) - 0.01f);

        sparks.Stop();
    }
}
