/*
 * Second gatling tower visual with the same turn-then-fire flow: attacks queue their hit callback
 * and turn the turret with a clamped, speed-based rotation. When the turn completes, the callback
 * fires, a sound and the attack animation play, and a pooled bullet flies when AOE is zero. Unlike
 * the first version, it creates one explosion per origin point, has no impact effects, and uses a
 * different animation trigger. On level-up, it sums the levels of several module types into a
 * single damage bonus.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class GatlingV2TowerVisual : TowerVisual
{
	public Transform LookPoint;
	public List<GameObject> ActiveExplosion;
	public GameObject[] ExplosionPrefabs;
	public GameObject[] ImpactsPrefabs;
	public GameObject[] originExplosion;
	public GameObject[] BulletPrefab;
	public List<GameObject> ActiveBullet;
	private const int ImpactsCount = 4;
	private const float maxAngle = 20f;
	private const float distanceToScatter = 4f;
	private int impactCount;
	
	/// <summary>
	/// Trigger name fired on the Animator after each aligned attack.
	/// </summary>
	protected const string CurrentTrigger = "AttackState1";
	protected const string ATTACK_SPEED = "AttackSpeed";
	public Rigidbody bulletCase;
	public GameObject originBulletCaseLeft;
	public GameObject originBulletCaseRight;
	public List<GameObject> ImpactExplosion = new List<GameObject>();
	
	public Animator MyAnimator;

	private int bulletCount;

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
		// Levels of DamageUp, CriticalStrike and Burn modules are summed and capped at 15. The
		// bonus is (sum − 3) × 0.075 × BaseDamage: levels 5+4+3 give 0.675 ×, the cap gives 0.9 ×,
		// and no matching modules give −0.225 ×.
		int level = 0;
		foreach (var item in tb.comboMods)
		{
			var mb = ScriptableObjectDatabase.GetModuleS(item.SpriteName, item.level);
			if (mb is DamageUp || mb is CriticalStrike || mb is Burn)
			{
				level += mb.level;
			}
		}

		if (level > 15)
			level = 15;

		tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * ((level-3) * 0.075f);
	}

	public void instantiateExplosion(int i)
	{
		// ActiveExplosion and originExplosion share indices; Start creates one explosion per
		// origin.
		ActiveExplosion[i].transform.position = originExplosion[i].transform.position;
		ActiveExplosion[i].transform.rotation = originExplosion[i].transform.rotation;
		ActiveExplosion[i].SetActive(true);
	}

	public void ShowImpact()
	{
	}

	public void instantiateBulletCaseLeft()
	{
	}
	
	public void instantiateBulletCaseRight()
	{
	}
	
	protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
	{
		mTarget = target;
		if (attacker.AttackDelay < DefaultAttackTime)
		{
		}

		// Hides the previous attack's explosions before the turret turns again.
		foreach (var VARIABLE in ActiveExplosion)
		{
			VARIABLE.SetActive(false);
		}
		
		OnAttackConnectedQueue.Enqueue(OnAttackConnected);
		var lookTarget = Quaternion.LookRotation(target.AttackPoint.position - LookPoint.position, Vector3.up).eulerAngles;
		// Converts pitch above 180 to a negative angle before clamping, e.g. 345 becomes −15,
		// which stays within ±20.
		lookTarget.x = lookTarget.x > 180 ? lookTarget.x - 360 : lookTarget.x;
		lookTarget.x = Mathf.Clamp(lookTarget.x, -maxAngle, maxAngle);
		lookTweener = MoveTower.DORotate(lookTarget, ROTATION_SPEED).SetSpeedBased().OnComplete(OnAttackAligned);
	}

	void OnAttackAligned()
	{
		// Callbacks come out in the order attacks were queued, one per finished rotation.
		var del = OnAttackConnectedQueue?.Dequeue();
		del?.Invoke(0f, 1f, Vector3.zero, null);
		
		Messenger<string, float>.Broadcast("Play_sound", "plane_red_explo", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
		
		if (AOE == 0)
		{
			// An in-flight bullet in this slot makes the list grow by inserting a fresh instance
			// ahead of it.
			if (ActiveBullet[bulletCount].activeInHierarchy)
			{
				ActiveBullet.Insert(bulletCount, Instantiate(BulletPrefab[(int)myElement], transform));
			}
			GameObject bullet = ActiveBullet[bulletCount];
			bullet.transform.position = asc.position;
			bullet.transform.LookAt(mTarget.AttackPoint.position);
			bullet.SetActive(true);
			ActiveBullet[bulletCount].transform.DOMove(mTarget.AttackPoint.position,100).SetSpeedBased().onComplete += () => { bullet.SetActive(false); };
			bulletCount = bulletCount + 1 >= ActiveBullet.Count ? 0 : bulletCount + 1;
		}
		MyAnimator.SetTrigger(CurrentTrigger);
	}

	private void Update()
	{
	}

	protected override void Start()
	{
		base.Start();
		ActiveExplosion = new List<GameObject>();

		// Explosions are built from the element's prefab, so the element must already be set when
		// Start runs.
		for (int i = 0; i < originExplosion.Length; i++)
		{
			ActiveExplosion.Add(Instantiate(ExplosionPrefabs[(int) myElement], transform));
			ActiveExplosion[i].SetActive(false);
		}
		
		ActiveBullet = new List<GameObject>();
		ActiveBullet.Add(Instantiate(BulletPrefab[(int) myElement], transform));
		ActiveBullet[0].SetActive(false);
	}
}
