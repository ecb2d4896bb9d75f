/*
 * A tower visual with two attacks. The first repeats the volcano burst: a sound, four petal tweens
 * timed from atk1's AttackDelay, a particle burst scaled by atk1's range, and a hit reported
 * halfway through the particle lifetime. The second fires a volley of rockets from the barrel
 * using atk2's element, and each rocket reports its own hit when it lands. SetUpEffects has to
 * prepare the particle system before the first attack plays.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class VolcanoV2TowerVisual : DualAttackerTowerVisual
{
	[SerializeField]
	Transform[] petals;
	[SerializeField]
	Transform barrel;

	ParticleSystem myPs;
	ParticleSystem.MainModule mainModulePs;

	[SerializeField]
	int rocketShots=4;
	[SerializeField]
	float rocketSpeed=20;
	[SerializeField]
	float timeBetweenRockets=.1f;

	protected override void StartAnimationFor1 (ITarget target)
	{
		StartCoroutine (ShowVolcanoShoot (target));
	}

	IEnumerator ShowVolcanoShoot (ITarget target)
	{
		Messenger<string, float>.Broadcast ("Play_sound", "FireIn", 0.3f, MessengerMode.DONT_REQUIRE_LISTENER);

		// For example, an atk1.MaxRange of 10 gives a burst start size of 4.3.
		mainModulePs.startSize = 0.43f * atk1.MaxRange;
		petals[0].DOLocalRotateQuaternion (new Quaternion (0.6f, -0.4f, 0.4f, -0.6f), atk1.AttackDelay / 5).OnComplete (() =>
			petals[0].DOLocalRotateQuaternion (
				new Quaternion (visibleStealth, -0.7f, 0.7f, -0.2f), atk1.AttackDelay * 3f / 5));

		petals[1].DOLocalRotateQuaternion (new Quaternion (0.4f, -0.6f, -0.6f, 0.4f), atk1.AttackDelay / 5).OnComplete (() =>petals [1].DOLocalRotateQuaternion (new Quaternion (0.7f, -0.2f, -0.2f, 0.7f), atk1.AttackDelay * 3f / 5));
		petals[2].DOLocalRotateQuaternion (new Quaternion (0.1f, 0.1f, 0.7f, -0.7f), atk1.AttackDelay / 5).OnComplete (() =>petals [2].DOLocalRotateQuaternion (new Quaternion (-0.3f, -0.3f, 0.6f, -0.6f), atk1.AttackDelay * 3f / 5));
		petals[3].DOLocalRotateQuaternion (new Quaternion (0.7f, -0.7f, -0.1f, -0.1f), atk1.AttackDelay / 5).OnComplete (() =>petals [3].DOLocalRotateQuaternion (new Quaternion (0.6f, -0.6f, 0.3f, 0.3f), atk1.AttackDelay * 3f / 5));

		myPs.Play ();

		// The hit is reported at the tower's position with no target, after half the particles'
		// constant lifetime.
		yield return new WaitForSeconds(mainModulePs.startLifetime.constant/2);

		OnAttackConnected1?.Invoke(0f, 1, transform.position, null);
	}

	protected override void StartAnimationFor2 (ITarget target)
	{
		StartCoroutine (ShowRocketShoot(target));
	}

	IEnumerator ShowRocketShoot(ITarget target){
		// Each pass shows a muzzle flash and launches one projectile toward the target's attack
		// point.
		for (int i = 0; i < rocketShots; i++) {
			EffectsVisualManager.Link.SetMuzzle (barrel.position, barrel.rotation, TowerType.Rocket, atk2.MyElementType);
			// The destination is read at launch, but the callback reads the attack point again
			// when the rocket arrives.
			EffectsVisualManager.Link.ShootProjectile (barrel.position, barrel.rotation, target.AttackPoint.position, rocketSpeed, ()=>OnRocketHit(target.AttackPoint.position), TowerType.Rocket, atk2.MyElementType);
			// The gap is capped so that the volley fits within the attack delay. For example, an
			// AttackDelay of 1 with 4 shots gives min(0.25, 0.1) = 0.1 s.
			yield return new WaitForSeconds (Mathf.Min(atk2.AttackDelay / rocketShots, timeBetweenRockets));
		}
	}

	void OnRocketHit(Vector3 destPosition){
		// Every rocket reports its own connection, so a volley of 4 reports 4 hits.
		OnAttackConnected2 (0f, 1, destPosition, null);
		EffectsVisualManager.Link.SetImpact (destPosition, Quaternion.identity, TowerType.Rocket, atk2.MyElementType);
	}

	protected override void SetUpEffects()
	{
		myPs = EffectsVisualManager.Link.GetEffect (TowerType.Volcano, myElement).GetComponent<ParticleSystem>();
		mainModulePs = myPs.main;
		myPs.transform.position = asc.position;
		myPs.gameObject.SetActive(true);
	}
}
