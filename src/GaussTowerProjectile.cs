/*
 * Pooled gauss-tower shot that draws a line from the muzzle to the hit point while an
 * element-coloured projectile flies along it. Init stores the shot data and starts InitCorotine.
 * That coroutine starts a speed-based DOTween move, and its completion calls SetFreeAndDamage.
 * That method invokes the hit callback and then runs one of two release coroutines, depending on
 * whether AOE is positive. The release coroutines hide the visuals and set isFree so the pool can
 * reuse the object. Update turns the LineRenderer on only while drawShoot is set.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class GaussTowerProjectile : MonoBehaviour
{
    [SerializeField] private GameObject none;
    [SerializeField] private GameObject fire;
    [SerializeField] private GameObject water;
    [SerializeField] private GameObject air;
    [SerializeField] private GameObject earth;
    [SerializeField] private Material noneLineMaterial;
    [SerializeField] private Material fireLineMaterial;
    [SerializeField] private Material waterLineMaterial;
    [SerializeField] private Material airLineMaterial;
    [SerializeField] private Material earthLineMaterial;

    [SerializeField] private LineRenderer lr;

    private Action<float, float , Vector3, ITarget> OnTargetHitAction;
    private GameObject currProject;
    /// <summary>
    /// Set by Init; only the non-AOE release clears it.
    /// </summary>
    public bool isActiv;

    private DG.Tweening.Tweener myTweener;

    private float AOE;

    /// <summary>
    /// Pool flag, cleared by Init and set again at the end of either release coroutine.
    /// </summary>
    public bool isFree = true;

    [SerializeField] private GameObject AOEEFfectNone;
    [SerializeField] private GameObject AOEEFfectFire;
    [SerializeField] private GameObject AOEEFfectWater;
    [SerializeField] private GameObject AOEEFfectAir;
    [SerializeField] private GameObject AOEEFfectEarth;
    private GameObject AOEEFfect;

    /// <summary>
    /// The element-specific material, projectile and AOE effect are chosen only on the first Init,
    /// so later shots keep the first element even if a different one is passed.
    /// </summary>
    private bool firstInit = true;

    private Vector3 startLine;
    private Vector3 finishLine;
    private Vector3 targetPosition;
    
    private float attackTime;

    private bool drawShoot = false;

    public void Init(Vector3 finishPosition, ElementType element, Vector3 startPosition, Action<float, float, Vector3, ITarget> OnTargetHitAction, float AOE, float attackTime)
    {
        isActiv = true;

        if (firstInit)
        {
            switch (element)
            {
                case ElementType.Air:
                    lr.material = airLineMaterial;
                    currProject = air;
                    AOEEFfect = AOEEFfectAir;
                    break;
                case ElementType.Earth:
                    lr.material = earthLineMaterial;
                    currProject = earth;
                    AOEEFfect = AOEEFfectEarth;
                    break;
                case ElementType.Fire:
                    lr.material = fireLineMaterial;
                    currProject = fire;
                    AOEEFfect = AOEEFfectFire;
                    break;
                case ElementType.None:
                    lr.material = noneLineMaterial;
                    currProject = none;
                    AOEEFfect = AOEEFfectNone;
                    break;
                case ElementType.Water:
                    lr.material = waterLineMaterial;
                    currProject = water;
                    AOEEFfect = AOEEFfectWater;
                    break;
            }

            firstInit = false;
        }

        this.AOE = AOE;
        this.attackTime = attackTime;
        finishLine = finishPosition;

        targetPosition = finishPosition;
        startLine = startPosition;
        transform.position = startLine;

        this.OnTargetHitAction = OnTargetHitAction;
        isFree = false;

        StartCoroutine(InitCorotine());
    }

    /// <summary>
    /// The projectile is placed before it is shown, and one frame passes before activation and
    /// another before the line is drawn, so it never appears at a stale position.
    /// </summary>
    private IEnumerator InitCorotine()
    {
        currProject.transform.position = startLine;

        yield return null;
       
        currProject.SetActive(true);

        yield return null;

        drawShoot = true;

        try
        {
            // Speed-based, so 200 is units per second: a 100-unit shot takes 0.5 s.
            myTweener = currProject.transform.DOMove(finishLine, 200f).SetSpeedBased();
            myTweener.onComplete += SetFreeAndDamage;
        }
        catch (Exception e)
        {
            Debug.LogError("Error in Gauss projectile - Exception in DOTween: " + e);
            // If DOTween throws, the shot is released without invoking the hit callback.
            StartCoroutine(AOE > 0 ? SetFreeAOECorotine() : SetFreeCorotine());
        }
    }

    private void SetFreeAndDamage()
    {
        // The callback always receives the fixed values 0, 1, Vector3.zero and null, not the
        // shot's real data.
        OnTargetHitAction?.Invoke(0, 1, Vector3.zero, null);

        StartCoroutine(AOE > 0 ? SetFreeAOECorotine() : SetFreeCorotine());
    }

    private IEnumerator SetFreeAOECorotine()
    {
        // The AOE value is used directly as the uniform scale, so AOE 3 gives (3,3,3), centred
        // where the projectile stopped.
        AOEEFfect.transform.localScale = Vector3.one * AOE;
        AOEEFfect.transform.position = currProject.transform.position;
        AOEEFfect.SetActive(true);

        // Waiting to the end of the frame keeps the line visible for the frame in which the AOE
        // effect appears.
        yield return new WaitForEndOfFrame();
        drawShoot = false;

        // With attackTime 1.5 the AOE effect stays for 1 s before the object is freed.
        yield return new WaitForSeconds((attackTime * 2) / 3);

        currProject.SetActive(false);
        AOEEFfect.SetActive(false);
        // Dropping the callback keeps a reused projectile from reporting hits to the previous
        // owner.
        OnTargetHitAction = null;

        isFree = true;
    }

    private IEnumerator SetFreeCorotine()
    {
        drawShoot = false;

        yield return new WaitForSeconds(0.5f);

        currProject.SetActive(false);
        isActiv = false;
        OnTargetHitAction = null;

        isFree = true;
    }

    /// <summary>
    /// The line is rebuilt each frame from the stored start and finish points; it does not follow
    /// the moving projectile.
    /// </summary>
    private void Update()
    {
        if(lr != null)
        {
            lr.enabled = drawShoot;

            if (drawShoot)
            {
                lr.SetPosition(0, startLine);
                lr.SetPosition(1, finishLine);
            }
        }
    }
}
