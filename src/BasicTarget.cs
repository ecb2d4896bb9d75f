using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The part of an object that can be hit: health, armour, evasion and attackability. Dies once
/// its HP reaches zero.
/// </summary>
public class BasicTarget : MonoBehaviour, ITarget
{
    [SerializeField] private float _hp;
    [SerializeField] private float _maxHp;
    [SerializeField] private float _armor;
    [SerializeField] private ArmorType _myArmorType;
    /// <summary>
    /// Chance in percent to evade a normal hit.
    /// </summary>
    [SerializeField] private float _evasionChance;
    [SerializeField] private ObjectType _targetType;
    [SerializeField] private SizeOfTarget _targetSize;
    [SerializeField] private string _objectId;
    [SerializeField] private Collider _targetCollider;
    [SerializeField] private Transform _attackPoint;
    private bool _enabledToAttack;
    private bool _isInvisible;
    private bool _isDead;

    #region Events

    /// <summary>
    /// Arg1 - damage dealt (negative for healing), Arg2 - its type.
    /// </summary>
    public event Action<int, DamageType> TakeDamageEvent;
    public event Action<ITarget> DieStartEvent;
    /// <summary>
    /// Raised when EnabledToAttack or IsInvisible changes.
    /// </summary>
    public event Action<ITarget> StateChangedEvent;
    public event Action IJustHaveEvaded;

    #endregion

    #region Properties

    public float HP
    {
        get { return _hp; }
        set { _hp = value; }
    }

    public float MaxHP
    {
        get { return _maxHp; }
        set { _maxHp = value; }
    }

    /// <summary>
    /// Each point takes about one percent off normal damage; negative armour adds damage.
    /// </summary>
    public float Armor
    {
        get { return _armor; }
        set { _armor = value; }
    }

    public ArmorType MyArmorType
    {
        get { return _myArmorType; }
        set { _myArmorType = value; }
    }

    public float EvasionChance => _evasionChance;

    public bool HasFly { get; set; }

    public bool EnabledToAttack
    {
        get { return _enabledToAttack; }
        set
        {
            if (_enabledToAttack != value)
            {
                _enabledToAttack = value;
                StateChangedEvent?.Invoke(this);
            }
        }
    }

    public bool IsInvisible
    {
        get { return _isInvisible; }
        set
        {
            if (_isInvisible != value)
            {
                _isInvisible = value;
                StateChangedEvent?.Invoke(this);
            }
        }
    }

    public string ObjectId => _objectId;

    public int Side { get; private set; }

    public ObjectType TargetType => _targetType;

    public SizeOfTarget TargetSize => _targetSize;

    public Vector3 LocalPosition => transform.localPosition;

    public Vector3 GlobalPosition => transform.position;

    /// <summary>
    /// False once the object is destroyed or inactive.
    /// </summary>
    public bool GameobjectIsAlive => this != null && gameObject.activeInHierarchy;

    /// <summary>
    /// The object's own collider unless another was set.
    /// </summary>
    public Collider targetCollider
    {
        get
        {
            if (_targetCollider == null)
            {
                _targetCollider = GetComponent<Collider>();
            }
            return _targetCollider;
        }
    }

    /// <summary>
    /// The object's own transform unless the visual set another point.
    /// </summary>
    public Transform AttackPoint
    {
        get { return _attackPoint != null ? _attackPoint : transform; }
        set { _attackPoint = value; }
    }

    public IUnitVisual MyUnitVisual { get; set; }

    #endregion

    public void SetSide(int side)
    {
        Side = side;
    }

    public void SetTargetCollider(CapsuleCollider collider)
    {
        _targetCollider = collider;
    }

    public void OnSpawnEnd(bool shoulActivate)
    {
        _isDead = false;
        EnabledToAttack = shoulActivate;
    }

    public void Die_Uninit()
    {
        EnabledToAttack = false;
    }

    /// <summary>
    /// A plain target has no shield; UnitTarget has.
    /// </summary>
    public virtual void AddShield(int count)
    {
    }

    /// <summary>
    /// Normal damage can be evaded and is lowered by armour; fixed and time damage always land in
    /// full. Negative damage heals, also above MaxHP. A dead target takes nothing.
    /// </summary>
    public virtual void TakeDamage(float damage, DamageType type)
    {
        if (_isDead)
        {
            return;
        }

        if (type == DamageType.NORMAL && damage > 0)
        {
            if (_evasionChance > 0 && Random.value * 100 < _evasionChance)
            {
                IJustHaveEvaded?.Invoke();
                return;
            }
            damage *= ArmorFactor();
        }

        _hp -= damage;
        TakeDamageEvent?.Invoke((int)damage, type);
        if (_hp <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// 100 armour halves the damage, -100 gives one and a half times.
    /// </summary>
    private float ArmorFactor()
    {
        return _armor >= 0 ? 100 / (100 + _armor) : 2 - 100 / (100 - _armor);
    }

    /// <summary>
    /// Kills at once, whatever the HP.
    /// </summary>
    public void DieMotherFuckerDie()
    {
        if (_isDead)
        {
            return;
        }
        Die();
    }

    private void Die()
    {
        _isDead = true;
        _hp = 0;
        DieStartEvent?.Invoke(this);
    }
}
