/*
 * Applies a burn callback to units inside an area for a fixed time. Activate clears the watcher,
 * stores the callback, subscribes to UnitPassed and starts a timer. FixedUpdate then invokes the
 * callback on every watched unit each physics step, and OnUnitPassed invokes it once more when a
 * unit passes. When the time runs out, Disable clears that state, unsubscribes, hides the object
 * and hands it to EffectsVisualManager if one exists.
 */
using System;
using System.Collections;
using UnityEngine;

public class AOEBurnVisual : MonoBehaviour {

	public SimpleWatcher mWatcher;

	private Coroutine deactivateCor;
	public CapsuleCollider mCollider;
	private bool isActive;

	private Action<ITarget> CastBuff;

	private void Awake() {
		if(mWatcher == null) {
			mWatcher = GetComponent<SimpleWatcher>();
		}
		if (mCollider == null) {
			mCollider = GetComponent<CapsuleCollider>();

		}
	}
	internal void Activate(float actualDuration, Action<ITarget> onDPS) {
		mWatcher.Clear();
		CastBuff = onDPS;
		gameObject.SetActive(true);
		// Also fires onDPS once when a unit passes; the handler is subscribed only once per
		// activation.
		mWatcher.UnitPassed -= OnUnitPassed;
		mWatcher.UnitPassed += OnUnitPassed;
		deactivateCor = StartCoroutine(Disable(actualDuration));
	}

	private void OnUnitPassed(IBaseControl bc, bool passed) {
		if(passed)
			CastBuff?.Invoke(bc.myTarget);
	}

	private void FixedUpdate() {
		foreach (var item in mWatcher.units) {
			if (CastBuff == null)
				continue;
			CastBuff?.Invoke(item.myTarget);
		}
	}

	private IEnumerator Disable(float seconds) {
		yield return new WaitForSeconds(seconds);
		mWatcher.Clear();
		mWatcher.UnitPassed -= OnUnitPassed;
		CastBuff = null;
		gameObject.SetActive(false);
		// The object is still hidden without a manager; it is just not handed back.
		if (EffectsVisualManager.Link == null)
			yield break;
		EffectsVisualManager.Link.FreeAoeBurn(this);
	}
}
