/*
 * Wind-up and shutdown visual for the turret: it slides the barrel to a firing pose and then shows
 * the flame. StopShoot hides the flame and slides the barrel back.
 */
using DG.Tweening;
using UnityEngine;

public class TerranTurretSmallVisual : MonoBehaviour
{
    [SerializeField]
    private Transform startPoints;

    [SerializeField]
    private Transform finalPoints;

    [SerializeField]
    private Transform turretposition;

    [SerializeField]
    private GameObject Flame;

    private Vector3 position;
    private float duration;

    public void PreperationShoot(float duration)
    {
        // Saved here for StopShoot, so PreperationShoot must run first.
        position = turretposition.localPosition;
        this.duration = duration;
        turretposition.DOLocalMove(new Vector3(0f, 0f, -1f), duration).onComplete = StartShoot;
    }

    private void StartShoot()
    {
        Flame.SetActive(true);
    }

    public void StopShoot()
    {
        Flame.SetActive(false);
        turretposition.DOLocalMove(position, duration);
    }
}
