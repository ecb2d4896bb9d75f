/*
 * Extends BasicTarget as an enemy target with a shield counter, a soul counter and an estimate of
 * remaining path length. Typed damage meets the shield first: the shield absorbs the whole hit and
 * loses one charge only when the hit is above ShieldEnergy. Unshielded hits are scaled by the
 * target's element and then passed to the base damage handling. ShieldCount raises the create,
 * destroy or damage event depending on how a new value crosses zero.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class UnitTarget : BasicTarget
{
    #region Events
    
    public event Action OnShieldDestroyed;
    public event Action OnShieldDamage;
    public event Action OnShieldCreate;
    
    #endregion
    
    public const int ShieldEnergy = 150;

    private int _shield; 

    public override void AddShield(int count)
    {
        // Caps at MaxShield: with MaxShield 3, ShieldCount 2 and count 5 the result is 3, and at
        // or above MaxShield nothing changes.
        if (ShieldCount < MaxShield)
        {
            if (ShieldCount + count > MaxShield)
            {
                ShieldCount = (int)MaxShield;
            }
            else
            {
                ShieldCount += count;
            }
        }
    }

    public int ShieldCount
    {
        get { return _shield; }
        set
        {
            // Any set that does not cross zero raises OnShieldDamage, including increases while
            // already positive and writes of an unchanged value; 2 to 3, for example, fires it.
            if (_shield > 0 && value <= 0)
            {
                _shield = value;
                OnShieldDestroyed?.Invoke();
            }
            else if (_shield <= 0 && value > 0)
            {
                _shield = value;
                OnShieldCreate?.Invoke();
            }
            else
            {
                _shield = value;
                OnShieldDamage?.Invoke();
            }
        }
    }

    public float MaxShield { get; set; } = 0;

    public bool HasShield => ShieldCount > 0;

    public bool HasSoul => Soul != 0;

    public void AddSoul()
    {
        Soul += 1;
    }

    public void ClearSoul()
    {
        Soul = 0;
    }

    public int Soul { get; private set; } = 0;

    private NavMeshAgent agent;
    
    private float tmpDistance;
    private float distanceValidityTime = 0;
    private Vector3[] corners;
    
    void FixedUpdate()
    {
        // Counts down how long the cached RemainingDistance estimate stays valid.
        distanceValidityTime -= Time.fixedDeltaTime;
    }

    public float RemainingDistance
    {
        // Without an active agent on a NavMesh the result is float.MaxValue. While a path is
        // pending or the agent reports infinity, the length is summed over the path corners and
        // reused for two physics steps; corners (0,0,0), (3,0,0) and (3,0,4) give 3 + 4 = 7.
        get
        {
            if (agent == null)
            {
                agent = GetComponent<NavMeshAgent>();
            }

            if (agent.isActiveAndEnabled == false || agent.isOnNavMesh == false)
            {
                return float.MaxValue;
            }

            if (agent.pathPending || float.IsInfinity(agent.remainingDistance))
            {
                if (distanceValidityTime < 0)
                {
                    tmpDistance = 0;
                    corners = agent.path.corners;
                    for (int i = 0; i < corners.Length - 1; i++)
                    {
                        tmpDistance += Mathf.Abs((corners[i] - corners[i + 1]).magnitude);
                    }

                    distanceValidityTime = 2 * Time.fixedDeltaTime;
                }

                return tmpDistance;
            }
            else
            {
                return agent.remainingDistance;
            }
        }
    }

    public bool IsMovingToExit { get; set; }

    public Element MyElement;

    public ModuleAttacker LastAttacker;
    
    public void TakeDamage(float damage, DamageType type, ElementType atkElement,
        ModuleAttacker lastAttacker = null)
    {
        // FIX_DAMAGE and TIME bypass the shield and the element. With a shield, a hit of 150 or
        // less is fully absorbed, and a larger hit removes one charge but is still absorbed.
        // Without a shield, a null MyElement falls back to the None element.
        LastAttacker = lastAttacker;
        if (type == DamageType.FIX_DAMAGE || type == DamageType.TIME)
        {
            TakeDamage(damage, type);
            return;
        }
        
        if (HasShield)
        {
            if (damage > ShieldEnergy)
            {
                ShieldCount--;
            }
        }
        else
        {
            var element = MyElement != null ? MyElement : ScriptableObjectDatabase.Link.GetElement(ElementType.None);
            damage = element.CalculateIncomingDamage(damage, atkElement);
            TakeDamage(damage, type);
        }
    }

    public override void TakeDamage(float damage, DamageType type)
    {
        base.TakeDamage(damage, type);
        // LastAttacker stays readable during the base damage handling and is cleared afterwards.
        LastAttacker = null;
    }
}
