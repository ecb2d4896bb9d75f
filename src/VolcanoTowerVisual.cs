/*
 * Animates a volcano tower's attack. On each attack event the tower remembers the target, plays a
 * sound, opens four petals in two tween stages, fires a particle burst sized by the attacker's
 * range, and reports the hit after a delay. SetUpEffects must have run first, because the burst
 * uses the particle system it fetches.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class VolcanoTowerVisual : TowerVisual
{
	[SerializeField]
	Transform[] petals;

	ParticleSystem myPs;
	ParticleSystem.MainModule mainModulePs;

	protected override void OnAttackEvent (IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
	{
		mTarget = target;
		StartCoroutine (ShowShoot (attacker, target, OnAttackConnected));
	}

	protected override IEnumerator ShowShoot (IAttacker attacker, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
	{
		Messenger<string, float>.Broadcast ("Play_sound", "FireIn", 0.3f, MessengerMode.DONT_REQUIRE_LISTENER);

		// The burst scales with range. For example, a MaxRange of 10 gives a start size of 4.3.
		mainModulePs.startSize = 0.43f * attacker.MaxRange;
		// Each petal turns over the first fifth of AttackDelay, then over the next three fifths.
		// With an AttackDelay of 2 s, that is 0.4 s and then 1.2 s.
		petals[0].DOLocalRotateQuaternion (new Quaternion (0.6f, -0.4f, 0.4f, -0.6f), attacker.AttackDelay / 5).OnComplete (() =>
			petals[0].DOLocalRotateQuaternion (
					new Quaternion (visibleStealth, -0.7f, 0.7f, -0.2f), attacker.AttackDelay * 3f / 5));

		petals[1].DOLocalRotateQuaternion (new Quaternion (0.4f, -0.6f, -0.6f, 0.4f), attacker.AttackDelay / 5).OnComplete (() =>petals [1].DOLocalRotateQuaternion (new Quaternion (0.7f, -0.2f, -0.2f, 0.7f), attacker.AttackDelay * 3f / 5));
		petals[2].DOLocalRotateQuaternion (new Quaternion (0.1f, 0.1f, 0.7f, -0.7f), attacker.AttackDelay / 5).OnComplete (() =>petals [2].DOLocalRotateQuaternion (new Quaternion (-0.3f, -0.3f, 0.6f, -0.6f), attacker.AttackDelay * 3f / 5));
		petals[3].DOLocalRotateQuaternion (new Quaternion (0.7f, -0.7f, -0.1f, -0.1f), attacker.AttackDelay / 5).OnComplete (() =>petals [3].DOLocalRotateQuaternion (new Quaternion (0.6f, -0.6f, 0.3f, 0.3f), attacker.AttackDelay * 3f / 5));

		myPs.Play ();

		// The hit is reported halfway through the particles' constant lifetime, at the tower's own
		// position and with no target.
		yield return new WaitForSeconds(mainModulePs.startLifetime.constant/2);
		OnAttackConnected?.Invoke(0f, 1, transform.position, null);
	}

	protected override void SetUpEffects(){
		myPs = EffectsVisualManager.Link.GetEffect (TowerType.Volcano, myElement).GetComponent<ParticleSystem>();
		// Writing through this main module changes the particle system itself, so ShowShoot can
		// resize the burst.
		mainModulePs = myPs.main;
		myPs.transform.position = asc.position;
		myPs.gameObject.SetActive (true);
	}
}
