/*
 * Drives a flamethrower tower's visuals: a looping flame particle system colored by element,
 * turret facing toward the current target, and a flame length that grows with attack range. Each
 * attack turns the flame on and restarts a coroutine that switches it off after the attack delay,
 * so steady attacks keep it burning without gaps. The isActiv property reads and sets whether the
 * particle system is playing, and broadcasts a looping fire sound whenever the flame starts or
 * stops. On level-up, Burn and AOEBurn combo modules add to the first attacker's damage and max
 * range.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class FlamethrowerTowerVisual : TowerVisual
{
	public Transform LookPoint;
	private const float maxAngle = 20f;
	private Coroutine crt;
	[SerializeField] ParticleSystem MainFlame;
	[SerializeField] private Material whiteMaterial;
	[SerializeField] private Material redMaterial;
	[SerializeField] private Material greenMaterial;
	[SerializeField] private Material yellowMaterial;
	[SerializeField] private Material blueMaterial;
	[SerializeField] private Material whiteMaterialDop;
	[SerializeField] private Material redMaterialDop;
	[SerializeField] private Material greenMaterialDop;
	[SerializeField] private Material yellowMaterialDop;
	[SerializeField] private Material blueMaterialDop;
	Vector3 posT;
	float lastRange;
	float mainFlame = 0.055f;
	private ParticleSystem.MainModule main;

	private void Awake()
	{
		base.Awake();
		// Starts the tower with the flame off; through the isActiv setter this only stops the
		// particles and the sound if they are already playing.
		isActiv = false;
		// Paired with the unsubscribe in OnDestroy so the handler does not outlive this object.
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
			// Each Burn module adds 0.075 × BaseDamage per level above 1, e.g. level 3 adds 0.15 ×
			// BaseDamage. Level 1 adds nothing, and any level outside 1–5 gets the level-5 bonus.
			// Bonuses are added onto the current Damage, so they stack with whatever it already
			// holds.
			if (mb is Burn)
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
			// Same tiers as Burn, applied to MaxRange from BaseRange: a level-4 AOEBurn adds 0.225
			// × BaseRange.
			if (mb is AOEBurn)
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


	protected override void OnSpawnStartEvent()
	{
		base.OnSpawnStartEvent();

		// None and any unlisted element both fall back to the white material.
		switch (myElement)
		{
			case ElementType.None:
				MainFlame.GetComponent<ParticleSystemRenderer>().material = whiteMaterial;
				break;
			case ElementType.Fire:
				MainFlame.GetComponent<ParticleSystemRenderer>().material = redMaterial;
				break;
			case ElementType.Water:
				MainFlame.GetComponent<ParticleSystemRenderer>().material = blueMaterial;
				break;
			case ElementType.Air:
				MainFlame.GetComponent<ParticleSystemRenderer>().material = yellowMaterial;
				break;
			case ElementType.Earth:
				MainFlame.GetComponent<ParticleSystemRenderer>().material = greenMaterial;
				break;
			default:
				MainFlame.GetComponent<ParticleSystemRenderer>().material = whiteMaterial;
				break;
		}
	}

	protected override void OnLevelUpEvent(TowerBase towerBase)
	{
		base.OnLevelUpEvent(towerBase);
	}

	protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
	{
		// Stores the target so Update keeps turning toward it between attacks.
		mTarget = target;
		LookAt(point);
		// Cancels the pending stopper so the flame-off timer restarts from this attack; without
		// this, an earlier timer could cut the flame during a newer attack.
		if (isActiv)
		{
			StopCoroutine(crt);
		}
		crt = StartCoroutine(FlameStopper(attacker.AttackDelay));
		DrawFlame(attacker.MaxRange);
		// Reports the hit at once with the attack delay, since a flame has no projectile travel
		// time.
		OnAttackConnected?.Invoke(attacker.AttackDelay, 1f, Vector3.zero, null);
	}

	IEnumerator FlameStopper(float time)
	{
		yield return new WaitForSeconds(time);
		isActiv = false;
	}

	private void Update()
	{
		if (mTarget != null)
		{
			posT = mTarget.GlobalPosition;
			// Flattens the target position to the tower's own height so the turret turns only
			// horizontally.
			posT.y = MoveTower.position.y;
			LookAt(posT);
		}
		else if (isActiv)
		{
			// Once the target is gone, the flame and its loop sound are stopped.
			isActiv = false;
		}
	}


	bool isActiv
	{
		get
		{
			// No separate flag is kept; the particle system's playing state is the flame's on/off
			// state.
			return MainFlame.isPlaying;
		}
		set
		{
			if (value && !isActiv)
			{
				Messenger<string, float, bool>.Broadcast("PlayLoopSound", "fireloop", visibleStealth, true, MessengerMode.DONT_REQUIRE_LISTENER);
				MainFlame?.Play();
			}
			else
			if (isActiv)
			{
				Messenger<string, float, bool>.Broadcast("PlayLoopSound", "fireloop", visibleStealth, false, MessengerMode.DONT_REQUIRE_LISTENER);
				MainFlame?.Stop();
			}
		}
	}

	private void DrawFlame(float range)
	{
		if (range != lastRange && MainFlame != null)
		{
			main = MainFlame.main;
			// Flame lifetime grows linearly with range, e.g. range 10 gives 0.055 × 10 + 0.055 =
			// 0.605 seconds, so particles travel farther at longer range.
			main.startLifetime = mainFlame * range + mainFlame;
		}

		if (!isActiv)
		{
			isActiv = true;
		}
	}
}
