/*
 * Runs a timed area heal. Activate stores the duration and heal rate, shows the object and starts
 * Disable; until Disable ends, FixedUpdate heals every living unit in the SimpleWatcher's list.
 * Disable then clears the watcher and hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AOEHealerVisual : MonoBehaviour
{
	public SimpleWatcher mWatcher;
	Coroutine deactivateCor;
	public CapsuleCollider mCollider;
	public bool isActive;
	float hp;

	float hpPercent = 0.001f;
	float duration = 2;
	private void Awake()
	{
		if (mWatcher == null)
		{
			mWatcher = GetComponent<SimpleWatcher>();
		}
		if (mCollider == null)
		{
			mCollider = GetComponent<CapsuleCollider>();
		}
	}

	public void Activate(float duration, float hpPercent)
	{
		this.duration = duration;
		this.hpPercent = hpPercent;
		
		isActive = true;
		gameObject.SetActive(true);
		// A repeat Activate stops the pending Disable first, so the timer restarts from the new
		// duration instead of ending early.
		if (deactivateCor != null) StopCoroutine(deactivateCor);
		deactivateCor = StartCoroutine(Disable());
	}
	void FixedUpdate()
	{
		if (isActive)
		{
			foreach (var item in mWatcher.units)
			{
				if (item.myTarget.HP > 0)
				{
					hp = item.myTarget.MaxHP * hpPercent;
					// Heals through negative damage: per second, MaxHP*hpPercent, capped by the
					// room left below 150% of MaxHP. For example, MaxHP 1000, rate 0.05 and HP
					// 1480 give min(50, 20) = 20, scaled by fixedDeltaTime.
					item.myTarget.TakeDamage(-1 * Mathf.Min(hp, item.myTarget.MaxHP * 1.5f - item.myTarget.HP) * Time.fixedDeltaTime, DamageType.TIME);
				}
			}
		}
	}
	IEnumerator Disable()
	{
		yield return new WaitForSeconds(duration);
		mWatcher.Clear();
		isActive = false;
		gameObject.SetActive(false);
	}
}
