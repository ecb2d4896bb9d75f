/*
 * Controls a unit model's animator and material swaps. The animator's integer "state" parameter is
 * set to 1 by ReloadModel with a speed factor, to 2 by DieStart and to 0 by SetStun, the last two
 * at speed 1. Materials are built from a level-chosen base plus an overlay for slow or damage.
 * CountMeshPerUnit decides whether the overlay goes in the second material slot or replaces the
 * first. A short coroutine flashes the damage material twice and ends on the default materials.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UnitModelData : MonoBehaviour {

    #region Параметры

    public float SpeedFactor = 1;

    [SerializeField]
    protected Animator animator;

    public Transform AtackPoint;
    public const string IdleState = "state";

    /// <summary>
    /// Reads the animator's state value; returns -1 when there is no animator.
    /// </summary>
    public int GetStat {
        get {
            if (animator != null) {
                return animator.GetInteger(IdleState);
            }

            return -1;
        }
    }

    /// <summary>
    /// Index into DefaultMaterial used by SetDefaultMaterial.
    /// </summary>
    private int level;

    public int Level {
        get { return level; }
        set { level = value; }
    }

    [SerializeField]
    private Material DamageMaterial;
    [SerializeField]
    private Material SlowMaterial;
    [SerializeField]
    private Material MainMaterial;

    [Tooltip("Индивидуальная смерть")]
    [SerializeField]
    private GameObject dieObject;

    [SerializeField] private List<Material> DefaultMaterial = new List<Material>();

    [HideInInspector] public Material currentMaterial;

    [SerializeField] public Vector3 ShildSize;
    [SerializeField] public Vector3 ShieldCenter;

    /// <summary>
    /// Above 1, each renderer is expected to have at least two material slots: slot 0 holds the
    /// base and slot 1 the overlay. At 1 or below, only slot 0 is changed.
    /// </summary>
    [SerializeField]
    private int CountMeshPerUnit = 2;

    [SerializeField] public List<Renderer> myRenderers;

    private float damageDuration = 0.1f;

    #endregion

    /// <summary>
    /// Clears the slow flag but does not reapply materials. With no animator the speed factor is
    /// not stored.
    /// </summary>
    public virtual void ReloadModel(float SpeedFactor) {
        isSlow = false;
        if (animator != null) {
            this.SpeedFactor = SpeedFactor;
            animator.SetInteger(IdleState, 1);
            animator.speed = SpeedFactor;
        }
    }

    /// <summary>
    /// The sound plays only for units that did not reach the exit. The speed is reset to 1 so the
    /// death animation runs at normal rate whatever the speed factor.
    /// </summary>
    public virtual void DieStart(UnitBase uBase) {
        if (AudioManager.Link != null && !uBase.ReachedTheExit) {
            Messenger<string, float>.Broadcast(
                    "Play_sound", "FireExplosion6", 0.1f,
                    MessengerMode.DONT_REQUIRE_LISTENER);
        }

        if (animator != null) {
            animator.speed = 1;
            animator.SetInteger(IdleState, 2);
        }
    }

    public virtual void SetStun() {
        if (animator != null) {
            animator.speed = 1;
            animator.SetInteger(IdleState, 0);
        }
    }

    public bool isSlow;

    /// <summary>
    /// Reapplies the materials so the slow look shows at once.
    /// </summary>
    public void SetSlow() {
        isSlow = true;
        RestoreMaterial();
    }

    /// <summary>
    /// Throttle for SetUnknownMaterial: at most 2 swaps per burst, and a burst ends after a gap of
    /// more than 0.5 seconds since the last applied swap.
    /// </summary>
    private static float delayBetweenDamageAnimation = 0.5f;
    private static int countDamageTics = 2;

    private int currentTic = 0;
    private float lastDamageTakeTime;

    /// <summary>
    /// Trace for hits at t=0, 0.2 and 0.4: the first two swap, and the third is skipped because the
    /// gap is 0.2 and the count is already 2. A hit at 0.8 has a 0.6 gap from the last applied swap
    /// (0.2), so the count resets and it swaps.
    /// </summary>
    public void SetUnknownMaterial(Material mat = null) {
        if (Time.time - lastDamageTakeTime > delayBetweenDamageAnimation) {
            currentTic = 0;
        }

        if (currentTic < countDamageTics) {
            foreach (var myRenderer in myRenderers) {
                    myRenderer.sharedMaterial = mat;
            }
            lastDamageTakeTime = Time.time;
            currentTic += 1;
        }
    }

    /// <summary>
    /// Rebuilds each renderer's materials from currentMaterial and the slow flag. The array is
    /// copied, edited and assigned back, because editing the returned array alone would not change
    /// the renderer.
    /// </summary>
    public virtual void RestoreMaterial() {
        foreach (var myRenderer in myRenderers) {
            Material[] matss = myRenderer.sharedMaterials;
            if (CountMeshPerUnit > 1) {
                matss[0] = currentMaterial;
                matss[1] = isSlow ? SlowMaterial : MainMaterial;
            }
            else {
                matss[0] = isSlow ? SlowMaterial : currentMaterial;
            }

            myRenderer.sharedMaterials = matss;
        }
    }

    /// <summary>
    /// Falls back to entry 0 when level is past the list end; for example, 3 materials and level 5
    /// give index 0. An empty list keeps the current material.
    /// </summary>
    public void SetDefaultMaterial() {
        isSlow = false;
        if (dieObject != null) {
            dieObject.SetActive(false);
        }

        if (DefaultMaterial.Count > level) {
            currentMaterial = DefaultMaterial[level];
        }
        else if (DefaultMaterial.Count > 0) {
            currentMaterial = DefaultMaterial[0];
        }

        RestoreMaterial();
    }

    #region Анимация урона

    Coroutine crt;

    /// <summary>
    /// Stops any running flash first, so only one flash sequence runs at a time.
    /// </summary>
    public virtual void DamageAnimation() {
        StopCoroutine();
        crt = StartCoroutine(TakeDamageCoroutine());
    }

    /// <summary>
    /// Overloads MonoBehaviour.StopCoroutine; stops only the flash coroutine stored in crt.
    /// </summary>
    public virtual void StopCoroutine() {
        if (crt != null) StopCoroutine(crt);
    }

    /// <summary>
    /// Damage for 0.1s, default for 0.1s, damage for 0.1s, then default. About 0.3 seconds, ending
    /// on the default materials.
    /// </summary>
    private IEnumerator TakeDamageCoroutine() {
        SetDamageMaterial();
        yield return new WaitForSeconds(damageDuration);
        SetDefaultMaterial();

        yield return new WaitForSeconds(damageDuration);

        SetDamageMaterial();
        yield return new WaitForSeconds(damageDuration);
        SetDefaultMaterial();
    }

    private void SetDamageMaterial() {
        foreach (var myRenderer in myRenderers) {
            Material[] matss = myRenderer.sharedMaterials;

            if (CountMeshPerUnit > 1) {
                matss[1] = DamageMaterial;
            }
            else {
                matss[0] = DamageMaterial;
            }

            myRenderer.sharedMaterials = matss;
        }
    }

    #endregion
}
