/*
 * Gauss tower visuals: an attack snaps any running turret turn to its end, starts a new turn
 * toward the target, and runs ShowShoot when that turn completes. ShowShoot reuses a free
 * projectile or creates one under the "UnitsMap" object, plays the element's charge effect for the
 * attack delay, waits a frame, plays a sound, then launches the projectile carrying the hit
 * callback. SetUpEffects picks and activates the charge effect matching the tower's element, and
 * DisableEffects turns it off. On level-up, DamageUp and RangeUp modules raise the first
 * attacker's damage and range.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class GaussTowerVisual : TowerVisual
{
	[SerializeField] GameObject GaussTowerProjectilePrefab;
	[SerializeField] GaussTowerCharge noneCharge;
	[SerializeField] GaussTowerCharge fireCharge;
	[SerializeField] GaussTowerCharge waterCharge;
	[SerializeField] GaussTowerCharge airCharge;
	[SerializeField] GaussTowerCharge earthCharge;
	[SerializeField] GameObject gaussWithAOEModel;

	private GaussTowerCharge currCharge;
	List<GaussTowerProjectile> projectiles = new List<GaussTowerProjectile>();
	Vector3 posT;
	protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target,
		System.Action<float, float, Vector3, ITarget> OnAttackConnected)
	{
		mTarget = target;
		// Finishes a rotation still in progress so the new turn starts from its end pose.
		if (lookTweener != null && lookTweener.IsActive())
		{
			lookTweener.Complete();
		}
		LookAt(target.AttackPoint.position);
		// The shot is attached to the completion of the tween held in lookTweener, so it fires
		// only after the turn finishes.
		lookTweener.onComplete += () =>
		{
			StartCoroutine(ShowShoot(attacker, target, OnAttackConnected));
		};
	}

	protected override IEnumerator ShowShoot(IAttacker attacker, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
	{
		GaussTowerProjectile gtp = null;
		// The first free projectile is reused; if none is free, a new one is created and kept, so
		// the list grows to the largest number in flight at once.
		foreach (var item in projectiles)
		{
			if (item.isFree)
			{
				gtp = item;
				break;
			}
		}

		if (gtp == null)
		{
			gtp = NGUITools.AddChild(GameObject.Find("UnitsMap"), GaussTowerProjectilePrefab)
				.GetComponent<GaussTowerProjectile>();
			projectiles.Add(gtp);
		}

		if (currCharge != null)
		{
			// The charge effect runs for the attack delay, matching it to the firing interval.
			currCharge.Charge(attacker.AttackDelay);
		}

		// Waits one frame before the sound and launch.
		yield return null;
		Messenger<string, float>.Broadcast("Play_sound", "gaus_gun", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);

		// The target can be cleared during that frame; then no projectile launches and
		// OnAttackConnected is not passed on.
		if (mTarget != null)
		{
			gtp.Init(mTarget.AttackPoint.position, myElement, asc.position, OnAttackConnected, attacker.AOERange, attacker.AttackDelay);
		}
	}
	private void Awake()
	{
		base.Awake();
		MyBase.OnLevelUpEvent += LevelUp;
	}
	void OnDestroy()
	{
		base.OnDestroy();

		MyBase.OnLevelUpEvent -= LevelUp;
	}
	
	void LevelUp(TowerBase tb)
	{
		if (tb != null)
		{
			SetTowerData(tb);
		}
	}

	void SetTowerData(TowerBase tb)
	{
		foreach (var item in tb.comboMods)
		{
			var mb = ScriptableObjectDatabase.GetModuleS(item.SpriteName, item.level);
			// DamageUp tiers: 0.075 × BaseDamage per level above 1, level 1 adds nothing, and any
			// unlisted level gets the level-5 bonus.
			if (mb is DamageUp)
			{
				switch (mb.level)
				{
					case 5:
						tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 0.3f;
						break;
					case 4:
						tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 0.225f;
						break;
					case 3:
						tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 0.15f;
						break;
					case 2:
						tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 0.075f;
						break;
					case 1:
						break;
					default:
						tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 0.3f;
						break;
				}
			}
			// RangeUp uses the same tiers on MaxRange, e.g. level 2 adds 0.075 × BaseRange.
			if (mb is RangeUp)
			{
				switch (mb.level)
				{
					case 5:
						tb.MyAttackers[0].MaxRange += tb.MyAttackers[0].BaseRange * 0.3f;
						break;
					case 4:
						tb.MyAttackers[0].MaxRange += tb.MyAttackers[0].BaseRange * 0.225f;
						break;
					case 3:
						tb.MyAttackers[0].MaxRange += tb.MyAttackers[0].BaseRange * 0.15f;
						break;
					case 2:
						tb.MyAttackers[0].MaxRange += tb.MyAttackers[0].BaseRange * 0.075f;
						break;
					case 1:
						break;
					default:
						tb.MyAttackers[0].MaxRange += tb.MyAttackers[0].BaseRange * 0.3f;
						break;
				}
			}
		}
	}
	
	protected override void Start()
	{
		base.Start();
	}

	protected override void SetUpEffects()
	{
		// Each listed element picks its serialized charge; an unlisted value leaves currCharge as
		// it was.
		switch (myElement)
		{
			case ElementType.Air:
				currCharge = airCharge;
				break;
			case ElementType.Earth:
				currCharge = earthCharge;
				break;
			case ElementType.Fire:
				currCharge = fireCharge;
				break;
			case ElementType.None:
				currCharge = noneCharge;
				break;
			case ElementType.Water:
				currCharge = waterCharge;
				break;
		}

		currCharge.Activate(true);
	}

	protected override void DisableEffects()
	{
		// Does nothing when no charge has been chosen.
		currCharge?.Activate(false);
	}
}
