/*
 * Pay-to-activate turret: clicking its button spends energy and, after a short wind-up, makes its
 * attacker fire every frame for a fixed time. The cost label updates on energy and wave-clear
 * messages and turns red when the player cannot afford the cost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TerranTurret : MonoBehaviour
{
    [SerializeField]
    private Transform attackPoint_1;
    [SerializeField]
    private Transform attackPoint_2;

    [SerializeField]
    private GameObject button;

    [SerializeField]
    private TerranTurretAttacker attacker;
    [SerializeField]
    private TextMesh costLabel;
    [SerializeField]
    private SpriteRenderer energyIcon;

    [SerializeField]
    private CapsuleCollider capsCollider;

    [SerializeField]
    private TerranTurretSmallVisual visual;

    public int _cost;
    private bool CanAttack = false;
    public float duration = 0.5f;
    public float timeActivate = 20f;

    int Cost
    {
        get
        {
            return _cost;
        }

        set
        {
            _cost = value;
            costLabel.text = _cost + "";
        }
    }

    void Awake()
    {
        Messenger<float>.AddListener("energy_updated", OnEnergyUpdate);
        // The attacker's area range follows the collider radius.
        attacker.AOERange = capsCollider.radius;
        // Assigning through the property writes the serialized cost into the label.
        Cost = _cost;
        attacker.AttackStartEvent += OnAttackStartEvent;
        Messenger<short, bool>.AddListener("wave_is_clear", OnWaveClear);
    }

    private void OnWaveClear(short arg1, bool arg2)
    {
        // The cost rises with the cleared wave: wave 3 sets 10 + 30 = 40, and wave 0 keeps the
        // current cost.
        if (arg1 > 0)
            Cost = 10 + (arg1) * 10;
    }

    private void OnDestroy()
    {
        Messenger<float>.RemoveListener("energy_updated", OnEnergyUpdate);
        Messenger<short, bool>.RemoveListener("wave_is_clear", OnWaveClear);
        attacker.AttackStartEvent -= OnAttackStartEvent;
    }

    private void OnEnergyUpdate(float value)
    {
        if (EnergyGenerator.Link != null && costLabel != null)
        {
            costLabel.color = (EnergyGenerator.Link.CanBuy(Cost)) ? Color.white : Color.red;
            if (energyIcon != null)
            {
                energyIcon.color = costLabel.color;
            }
        }
    }

    public void OnButtonClick()
    {
        // Activation starts only when SpendEnergy reports success.
        if (EnergyGenerator.Link.SpendEnergy(Cost))
        {
            StartCoroutine(ActivateCorotine());
        }
    }

    /// <summary>
    /// Timeline: hide the button, wind up for duration (0.5 s), attack for timeActivate (20 s),
    /// then stop the visual and the attacks.
    /// </summary>
    IEnumerator ActivateCorotine()
    {
        button.SetActive(false);
        visual.PreperationShoot(duration);
        yield return new WaitForSeconds(duration);
        CanAttack = true;
        yield return new WaitForSeconds(timeActivate);
        visual.StopShoot();
        CanAttack = false;

    }


    protected virtual void OnAttackStartEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        if (OnAttackConnected == null)
        {
        }
        else
        {
            // Reports the hit straight back to the attacker with fixed values and no target.
            OnAttackConnected(0f, 1f, point, null);
        }
    }

    void Update()
    {
        if (CanAttack)
        {
            // Runs every frame during the active window set by ActivateCorotine.
            attacker.Attack(attackPoint_1.position, attackPoint_1, attackPoint_2);
        }
    }
}
