/*
 * Animates a hammer tower that strikes the ground and frightens targets in range. Module levels
 * read on each level-up set the fear duration. When the hammer reaches the bottom of its stroke,
 * it plays the shock effect, reports the hit and puts each target in range under fear, and the
 * hammer rises for the rest of the delay. SetUpEffects colours the three particle lines by element
 * and places the shared shock effect at the attach point.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SeismicTowerVisual : TowerVisual
{
    [SerializeField] private ParticleSystemRenderer line1;
    [SerializeField] private ParticleSystemRenderer line2;
    [SerializeField] private ParticleSystemRenderer line3;
    [SerializeField]  private Material[] materials;
    [SerializeField] private Transform hammer;
    [SerializeField] private Transform[] petals;
    [SerializeField] private TowerBase tB;

    private SeismicEffectVisual myPs;
    private float fearDuration;

    private void Awake()
    {
        base.Awake();
        MyBase.OnLevelUpEvent += SpawnEndEvent;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        MyBase.OnLevelUpEvent -= SpawnEndEvent;
    }


    private void SpawnEndEvent(IBaseControl control)
    {
        TowerBase tb = control as TowerBase;
        if (tb != null)
        {
            SetTowerData(tb);
        }
    }

    /// <summary>
    /// The fear length is the Fear module's Duration, scaled by the combined levels of the
    /// SlowOnHit and Income modules.
    /// </summary>
    private void SetTowerData(TowerBase tb)
    {
        int cMods = 0;
        foreach (var comboMod in tb.comboMods)
        {
            var mod = ScriptableObjectDatabase.GetModuleS(comboMod.SpriteName, comboMod.level);
            if (mod is Fear)
            {
                fearDuration = (mod as Fear).Duration;
            }
            if (mod is SlowOnHit || mod is Income)
            {
                cMods += mod.level;
            }
        }
        // Each combined level above 2 adds 7.5%: 4 s with levels summing to 4 gives 4+4*0.15 = 4.6
        // s, and a sum below 2 shortens it.
        fearDuration += fearDuration *((cMods-2)*0.075f);
    }
    
    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target,
        Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        mTarget = target;
        // The strike takes a third of the delay, capped at 0.15 s, and the return fills the rest:
        // a 0.3 s delay splits 0.1/0.2 s, and a 1 s delay splits 0.15/0.85 s.
        float time = Mathf.Min(0.15f, attacker.AttackDelay / 3);
        float cdTime = attacker.AttackDelay - Mathf.Min(0.15f, attacker.AttackDelay / 3);
        foreach (var t in petals)
        {
            t.DOLocalRotate(new Vector3(45, t.localEulerAngles.y, t.localEulerAngles.z), time, RotateMode.Fast)
                .OnComplete(() =>
                {
                    t.DOLocalRotate(new Vector3(-45, t.localEulerAngles.y, t.localEulerAngles.z), cdTime, RotateMode.Fast);
                });
        }

        // All hit logic waits for the hammer's lowest point, so the effects line up with the
        // impact.
        hammer.DOLocalMoveY(-1.7f,time).OnComplete(delegate()
        {
            Messenger<string, float>.Broadcast("Play_sound", "Big_Warehouse_Game_Hit", 0.4f, MessengerMode.DONT_REQUIRE_LISTENER);
            myPs.Play(attacker.MaxRange);
            // The hit is reported with the tower's position and no single target.
            OnAttackConnected?.Invoke(0,1,transform.position,null);
            if (attacker.TargetsInRange() != null)
            {
                var trgs = attacker.TargetsInRange();
                foreach (var t in trgs)
                {
                    var mBuff = Buff.AddBuff(t, tB, typeof(Fear), fearDuration,0,BuffTag.Control,false);
                    if (mBuff != null)
                    {
                        // Units whose movement has MoveToExit set are sent to the core, and the
                        // rest to the spawner.
                        if (mBuff.MyMovement.MoveToExit)
                        {
                            mBuff.MyMovement.GoToCore();
                        }
                        else
                        {
                            mBuff.MyMovement.GoToSpawner();
                        }
                        EffectsVisualManager.Link.AddFearVisual(t);
                        mBuff.OnEnd += delegate
                        {
                            // When fear ends, only living units resume their path.
                            if (mBuff.MyBase.HP > 0)
                            {
                                mBuff.MyMovement.ContinuePath();
                            }
                            EffectsVisualManager.Link.RemoveFearVisual(t);
                            // After fear, a second Fear buff of twice the duration is added with
                            // its last flag set to true.
                            var mmBuff = Buff.AddBuff(t, tB, typeof(Fear), 2*fearDuration,0,BuffTag.Control, true);
                        };
                    }
                }
            }
            hammer.DOLocalMoveY(0.9f,cdTime);
        });
    }
    protected override void SetUpEffects()
    {
        // All three lines share one material picked by element index, so the materials must follow
        // the element order.
        line3.sharedMaterial = line2.sharedMaterial = line1.sharedMaterial = materials[(int) myElement];
        line1.gameObject.SetActive(true);
        line2.gameObject.SetActive(true);
        line3.gameObject.SetActive(true);

        myPs = EffectsVisualManager.Link.GetEffect(TowerType.Seismic, myElement, 0)
            .GetComponent<SeismicEffectVisual>();
        myPs.transform.position = asc.position;
        myPs.gameObject.SetActive(true);
    }

    protected override void DisableEffects()
    {
        line1.gameObject.SetActive(false);
        line2.gameObject.SetActive(false);
        line3.gameObject.SetActive(false);
    }
}
