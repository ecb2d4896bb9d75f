/*
 * Gatling tower visuals: on each attack the turret turns toward the target with a speed-based
 * DOTween rotation, its pitch clamped to ±20 degrees. When the rotation completes, the queued hit
 * callback runs, a sound plays and the attack animation triggers; when AOE is zero, a bullet is
 * also flown to the target. Hit callbacks are queued in OnAttackEvent and dequeued in
 * OnAttackAligned, so each attack pairs with one completed rotation in order. Bullets and impact
 * effects are reused from lists with wrapping indices, and the bullet list grows when the next
 * slot is still in flight. On level-up, DamageUp modules raise the first attacker's damage.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class GatlingTowerVisual : TowerVisual
{
	public Transform LookPoint;
	public List<GameObject> ActiveExplosion;
	public GameObject[] ExplosionPrefabs;
	public GameObject[] ImpactsPrefabs;
	public GameObject[] originExplosion;
	public GameObject[] BulletPrefab;
	public List<GameObject> ActiveBullet;
	private const float maxAngle = 20f;
	/// <summary>
	/// Largest distance NavMesh.SamplePosition searches for a walkable point near a random impact
	/// spot.
	/// </summary>
	private const float distanceToScatter = 4f;
	/// <summary>
	/// Next slot to reuse in ImpactExplosion; wraps back to 0 after the last entry.
	/// </summary>
	private int impactCount;
	
	protected const string CurrentTrigger = "AttackState";
	protected const string ATTACK_SPEED = "AttackSpeed";
	public Rigidbody bulletCase;
	public GameObject originBulletCaseLeft;
	public GameObject originBulletCaseRight;
	public List<GameObject> ImpactExplosion = new List<GameObject>();
	
	public Animator MyAnimator;

	/// <summary>
	/// Next slot to reuse in ActiveBullet; wraps to 0 after the last entry.
	/// </summary>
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
		foreach (var item in tb.comboMods)
		{
			var mb = ScriptableObjectDatabase.GetModuleS(item.SpriteName, item.level);
			// Each DamageUp module adds 0.075 × BaseDamage per level above 1 (level 5 adds 0.3 ×).
			// Level 1 adds nothing, and any other level gets the level-5 bonus.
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
		}
	}

	public void instantiateExplosion(int i)
	{
		// Reuses the pooled explosion i at the transform of the matching origin, so both lists
		// must line up by index. Start creates only one explosion, so index 0 is the only entry it
		// fills.
		ActiveExplosion[i].transform.position = originExplosion[i].transform.position;
		ActiveExplosion[i].transform.rotation = originExplosion[i].transform.rotation;
		ActiveExplosion[i].SetActive(true);
	}

	public void ShowImpact()
	{
		// Picks a random point within 1.1 × AOE of the target (AOE 2 allows up to 2.2 units). The
		// point is snapped to the NavMesh within 4 units using area mask 1 and lifted to the
		// attack point's height. Toggling the effect off and on restarts it.
		Vector2 v2 = Random.insideUnitCircle * AOE * 1.1f;
		NavMeshHit hit;
		var v3 = new Vector3(v2.x, 0f, v2.y) + mTarget.AttackPoint.position;
		if (NavMesh.SamplePosition(v3, out hit, distanceToScatter, 1))
		{
			v3 = hit.position;
			v3.y = mTarget.AttackPoint.position.y;
			ImpactExplosion[impactCount].SetActive(false);
			ImpactExplosion[impactCount].transform.position = v3;
			ImpactExplosion[impactCount].SetActive(true);
		}
		// The slot advances even when no NavMesh point was found, so that slot is skipped this
		// time.
		impactCount = impactCount + 1 >= ImpactExplosion.Count ? 0 : impactCount + 1;
		v2 = Random.insideUnitCircle * AOE * 1.1f;
		v3 = new Vector3(v2.x, 0f, v2.y) + mTarget.AttackPoint.position;
		if (NavMesh.SamplePosition(v3, out hit, distanceToScatter, 1))
		{
			v3 = hit.position;
			v3.y = mTarget.AttackPoint.position.y;
			ImpactExplosion[impactCount].SetActive(false);
			ImpactExplosion[impactCount].transform.position = v3;
			ImpactExplosion[impactCount].SetActive(true);
		}
		impactCount = impactCount + 1 >= ImpactExplosion.Count ? 0 : impactCount + 1;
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

		// Hides explosions left over from the previous attack before the next turn begins.
		foreach (var VARIABLE in ActiveExplosion)
		{
			VARIABLE.SetActive(false);
		}
		
		OnAttackConnectedQueue.Enqueue(OnAttackConnected);
		// Euler pitch comes back in 0–360, so values above 180 become negative: 350 turns into
		// −10, while 330 turns into −30 and is then clamped to −20.
		var lookTarget = Quaternion.LookRotation(target.AttackPoint.position - LookPoint.position, Vector3.up).eulerAngles;
		lookTarget.x = lookTarget.x > 180 ? lookTarget.x - 360 : lookTarget.x;
		lookTarget.x = Mathf.Clamp(lookTarget.x, -maxAngle, maxAngle);
		// With SetSpeedBased, ROTATION_SPEED is a turning rate rather than a duration, so wider
		// turns take longer before OnAttackAligned fires.
		lookTweener = MoveTower.DORotate(lookTarget, ROTATION_SPEED).SetSpeedBased().OnComplete(OnAttackAligned);
	}

	void OnAttackAligned()
	{
		// Takes the oldest pending callback; Queue.Dequeue throws on an empty queue, so each call
		// must follow an Enqueue.
		var del = OnAttackConnectedQueue?.Dequeue();
		del?.Invoke(0f, 1f, Vector3.zero, null);
		
		Messenger<string, float>.Broadcast("Play_sound", "plane_red_explo", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
		
		if (AOE == 0)
		{
			// If the bullet in this slot is still flying, a new instance is inserted at that
			// index. For example, [A] with A in flight becomes [B, A]; B fires and bulletCount
			// moves to 1.
			if (ActiveBullet[bulletCount].activeInHierarchy)
			{
				ActiveBullet.Insert(bulletCount, Instantiate(BulletPrefab[(int)myElement], transform));
			}
			GameObject bullet = ActiveBullet[bulletCount];
			bullet.transform.position = asc.position;
			bullet.transform.LookAt(mTarget.AttackPoint.position);
			bullet.SetActive(true);
			// Flies at 100 units per second and hides the bullet on arrival, which frees its slot
			// for reuse.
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
		
		// Prefabs are indexed by the ElementType value, so the arrays must follow that enum's
		// order and cover each value used.
		ActiveExplosion.Add(Instantiate(ExplosionPrefabs[(int) myElement], transform));
		ActiveExplosion[0].SetActive(false);
		
		ActiveBullet = new List<GameObject>();
		ActiveBullet.Add(Instantiate(BulletPrefab[(int) myElement], transform));
		ActiveBullet[0].SetActive(false);
	}
}
