/*
 * Drives a vertical laser beam that heats up at a point, follows a moving destination and cools
 * down when asked or when it falls too far behind. Init must supply speed, lag limit and heat-up
 * time first; until then they are zero. MoveEffectTo updates the destination and starts heating
 * only when the beam is idle. StopEffect and Update's lag check trigger HeatDown. IsHeated and
 * isHeatingNow together separate the idle, warming, active and cooling states, and the DOTween
 * completion callbacks move between them.
 */
using DG.Tweening;
using UnityEngine;

public class OrbitalPrismEffectVisual : MonoBehaviour
{
    [SerializeField] private LineRenderer lr;
    [SerializeField] private ParticleSystem laserEnd;

    [SerializeField] private ParticleSystem aroundBeam;
    /// <summary>
    /// Dead zone: inside 0.3 units the beam stops moving, which avoids jitter around the
    /// destination.
    /// </summary>
    private const float distanceToStay = 0.3f;

    private float beamSpeed;
    private float distanceToStopAim;

    private Vector3 destinationPosition;
    public bool IsHeated { get;  private set; }
    private bool isHeatingNow;

    private float timeToHeatUp;

    /// <summary>
    /// Setting both widths together lets one tween widen or narrow the whole beam evenly.
    /// </summary>
    private float RendererWidth { get => lr.startWidth;
        set
        {
            lr.startWidth = value;
            lr.endWidth = value;
        }
    }

    public void Init(float beamSpeed, float distanceToStopAim ,float timeToHeatUp)
    {
        this.distanceToStopAim = distanceToStopAim;
        this.beamSpeed = beamSpeed;
        this.timeToHeatUp = timeToHeatUp;
    }

    public void MoveEffectTo(Vector3 position, float AOE)
    {
        destinationPosition = position;

        // While heated or in transition, a call only changes the destination the beam moves
        // toward.
        if(!IsHeated && !isHeatingNow)
        {
            HeatUp(AOE);
        }
    }

    public void StopEffect()
    {
        // Ignored during any transition, including an ongoing heat-down, so the tween chains never
        // overlap.
        if(!isHeatingNow)
        {
            HeatDown();
        }
    }

    private void HeatUp(float AOE)
    {
        isHeatingNow = true;
        lr.endWidth = lr.startWidth = 0;
        // Heat-up starts by snapping to the destination instead of sliding there.
        transform.position = destinationPosition;

        // Width grows from 0 to 10 over the heat-up time.
        DOTween.To(() => RendererWidth, x => RendererWidth = x, 10, timeToHeatUp).SetEase(Ease.InCirc);

        aroundBeam.transform.DOScale(Vector3.one, timeToHeatUp).SetEase(Ease.InCirc);

        laserEnd.transform.DOScale(new Vector3(AOE,AOE,AOE), timeToHeatUp).SetEase(Ease.InCirc).OnComplete(()=> 
        {
            IsHeated = true;
            isHeatingNow = false;
        });

        lr.SetPositions(new[] { Vector3.zero, new Vector3(0, 100, 0) });

        aroundBeam.Play();
        laserEnd.Play();

        // The loop sound starts here and is stopped only in HeatDown's final callback.
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "lightning_loop", 0.1f, true, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    private void HeatDown()
    {
        IsHeated = false;
        isHeatingNow = true;

        // Once the width reaches zero, the beam's top point collapses onto the base.
        DOTween.To(() => RendererWidth, x => RendererWidth = x, 0, timeToHeatUp).SetEase(Ease.OutCirc).OnComplete(()=> { lr.SetPosition(1, Vector3.zero); });

        aroundBeam.transform.DOScale(new Vector3(0,0,1), timeToHeatUp).SetEase(Ease.OutCirc).OnComplete(()=> { aroundBeam.Stop(); });

        laserEnd.transform.DOScale(Vector3.zero, timeToHeatUp).SetEase(Ease.OutCirc).OnComplete(() => 
        {
            laserEnd.Stop();
            isHeatingNow = false;
            Messenger<string, float, bool>.Broadcast("PlayLoopSound", "lightning_loop", 0.1f, false, MessengerMode.DONT_REQUIRE_LISTENER);
        });
    }

    private void Update()
    {
        if(IsHeated || isHeatingNow)
        {
            // Squared comparison: with 0.3 the beam moves only while more than 0.3 units away.
            if ((transform.position - destinationPosition).sqrMagnitude > (distanceToStay * distanceToStay))
            {
                transform.Translate(Vector3.Normalize(destinationPosition - transform.position) * beamSpeed * Time.deltaTime);
            }

            if (!isHeatingNow)
            {
                // If the destination has run ahead by more than distanceToStopAim (for example 2.5
                // units against a limit of 2), the beam cools down instead of following.
                if ((transform.position - destinationPosition).sqrMagnitude > (distanceToStopAim * distanceToStopAim))
                {
                    HeatDown();
                }
            }       
        }
    }
}
