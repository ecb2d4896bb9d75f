/*
 * Fades a unit into and out of stealth by tweening a "_Stealth" float on a fresh copy of
 * StealthMaterial. ActivateInvisible tweens it from 0.494 to 0.52 over FadeTime, and
 * CompleteInvisible tweens it back over AppearTime, then restores the unit's current material.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class InvisibleVisual : MonoBehaviour
{
	
	public Material StealthMaterial;
	protected Tweener invisibilityTweener;
	public float FadeTime;
	public float AppearTime;
	[SerializeField]
	UnitModelData unitData;
	[SerializeField]
	NavMeshAgent agent;

	const float invisibleStealth = 0.52f, visibleStealth = 0.494f;
	const float maxWheelAngle = 45f;
	float lastRotationY;

	private Material mat;

	public void ActivateInvisible()
	{
		if (invisibilityTweener != null)
		{
			// Stops an earlier fade so two tweens never drive the stealth value together.
			invisibilityTweener.Kill();
		}

		unitData.StopCoroutine();
		// Each call makes a new material copy, so changes never touch the StealthMaterial asset.
		mat = Instantiate(StealthMaterial);
		mat.SetFloat("_Stealth",visibleStealth);
		invisibilityTweener = mat.DOFloat(invisibleStealth, "_Stealth", FadeTime).OnStart(() =>
		{
			foreach (var renderer in unitData.myRenderers)
			{
				// Renderers switch to the stealth material only when the tween actually starts.
				renderer.sharedMaterial = mat;
			}
		});
		mat.EnableKeyword("_Stealth");
	}

	private void Update()
	{
	}
	public void CompleteInvisible()
	{
		mat = Instantiate(StealthMaterial);

		foreach (var renderer in unitData.myRenderers)
		{
			renderer.sharedMaterial = mat;
		}
		invisibilityTweener = mat.DOFloat(visibleStealth, "_Stealth", AppearTime);
		mat.EnableKeyword("_Stealth");

		// Once the fade-in ends, every renderer gets unitData.currentMaterial back.
		invisibilityTweener.onComplete += () =>
		{
			foreach (var renderer in unitData.myRenderers)
			{
				renderer.sharedMaterial = unitData.currentMaterial;
			}
		};
	}
}
