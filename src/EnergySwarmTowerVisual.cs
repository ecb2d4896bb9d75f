/*
 * Each attack launches pooled homing projectiles at random enemies in the attacker's range, one
 * every durationTime seconds. Each projectile invokes the hit callback for its own target on
 * arrival. Afterwards the coroutine restarts a particle system whose emission is tied to the
 * attack delay. Level-ups add a damage bonus from energy-related modules, and Update keeps the
 * tower turned toward mTarget.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EnergySwarmTowerVisual : TowerVisual
{
    [SerializeField]
    GameObject projectilePrefab;
    List<EnergySwarmProjectile> projList = new List<EnergySwarmProjectile>();
    public float durationTime = 0.1f;
    [SerializeField]
    ParticleSystem[] myPs;

    /// <summary>
    /// Number of launch attempts per attack.
    /// </summary>
    [SerializeField]
    int targetsCount;

    Vector3 posT;

    private void Awake()
    {
        base.Awake();
        ((TowerBase)MyBase).OnLevelUpEvent += LevelUp;
    }
    private void OnDestroy()
    {
        base.OnDestroy();
        ((TowerBase)MyBase).OnLevelUpEvent -= LevelUp;
    }
    private void LevelUp(TowerBase tb)
    {
        if (tb != null) SetTowerData(tb);
    }
    private void SetTowerData(TowerBase tb)
    {
        // Sums the levels of EnergyOnHit, EnergyOnKill and LivesUpOnKill modules, caps the sum at
        // 15, and adds BaseDamage * (sum - 3) * 0.075. Example: a sum of 7 adds 0.3 × BaseDamage,
        // while a sum below 3 lowers Damage.
        int sum = 0;
        foreach (var item in tb.comboMods)
        {
            ModulePrototype m = ScriptableObjectDatabase.GetModuleS(item.SpriteName, item.level);

            if (m is EnergyOnHit || m is EnergyOnKill || m is LivesUpOnKill)
            {
                sum += m.level;
            }
        }
        if (sum > 15)
            sum = 15;
        tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * ((sum - 3) * .075f);
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Returns the first free projectile, or else adds a new one tinted by element; the pool only
    /// grows.
    /// </summary>
    EnergySwarmProjectile GetFreeProjectile()
    {
        foreach (EnergySwarmProjectile p in projList)
        {
            if (p.isFree)
            {
                return p;
            }
        }
        projList.Add(NGUITools.AddChild(gameObject, projectilePrefab).GetComponent<EnergySwarmProjectile>());
        projList[projList.Count - 1].SetColor(myElement);
        return projList[projList.Count - 1];
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        mTarget = target;
        StartCoroutine(ShowShoot(attacker, target,OnAttackConnected));
    }

    protected override IEnumerator ShowShoot(IAttacker attacker, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        ITarget[] attackerTargets = attacker.TargetsInRange();
        int rnd = 0;
        if (attackerTargets.Length > 0)
        {
            // Picks can repeat a target. A null or unattackable pick launches nothing and skips
            // the wait, so fewer than targetsCount projectiles may fly. With no targets in range
            // nothing happens, not even the particle restart.
            for (int i = 0; i < targetsCount; i++)
            {
                rnd = UnityEngine.Random.Range(0, attackerTargets.Length);
                if (attackerTargets[rnd] != null && attackerTargets[rnd].EnabledToAttack)
                {
                    EnergySwarmProjectile strp = GetFreeProjectile();
                    ITarget tr = attackerTargets[rnd];
                    
                    // tr is a copy made in each iteration, so every callback hits the target it
                    // was launched at.
                    strp.Init(tr,asc, ()=> {
                        OnAttackConnected.Invoke(0, 1, Vector3.zero, tr);
                    });
                    Messenger<string, float>.Broadcast("Play_sound", "Fly2", 0.1f,MessengerMode.DONT_REQUIRE_LISTENER);
                    yield return new WaitForSeconds(durationTime);
                }
            }
            myPs[0].gameObject.SetActive(false);
            yield return null;
            // Emission spreads maxParticles over one attack delay: 20 particles and a 2 s delay
            // give 10 per second.
            myPs[0].emissionRate = myPs[0].main.maxParticles / attacker.AttackDelay;
            myPs[0].gameObject.SetActive(true);
        }
    }

    protected override void SetUpEffects()
    {
        foreach(ParticleSystem ps in myPs)
        {
            ps.startColor = MyAssetStaticManager.GetEmmisionTowerColor(myElement);
            ps.gameObject.SetActive(true);
        }
        
    }

    private void Update()
    {
        if (mTarget != null)
        {
            posT = mTarget.GlobalPosition;
            posT.y = MoveTower.position.y;
            MoveTower.LookAt(posT);
        }
    }
}
