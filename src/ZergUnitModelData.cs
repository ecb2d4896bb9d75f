/*
 * Drives a unit model's legacy Animation by swapping in one clip at a time. Reloading plays the
 * movement clip at the given speed factor. Dying plays the die clip, and a stun plays the idle
 * clip. isStun records whether the stun state is current.
 */
using UnityEngine;

public class ZergUnitModelData : UnitModelData {
	public AnimationClip movieClip;
	public AnimationClip dieClip;
	public AnimationClip idleClip;

	public AnimationClip specialClip;
	[SerializeField]
	private Animation stateAnimation;

	public float SpecialActionDuration = 1f;


	public bool isStun;

	public override void ReloadModel (float SpeedFactor)
	{
		base.ReloadModel (SpeedFactor);		
		PlayClicp( movieClip , SpeedFactor );

		isStun= false;

	}

	/// <summary>
	/// Stops playback and replaces the single held clip with the new one, registered under its own
	/// name. It then sets the clip's speed and plays it.
	/// </summary>
	private void PlayClicp(AnimationClip clip , float spFactor =1 ) {
		stateAnimation.Stop();
		stateAnimation.RemoveClip(stateAnimation.clip);
		stateAnimation.clip = clip;
		stateAnimation.AddClip(clip, clip.name);
		stateAnimation[clip.name].speed = spFactor;
		stateAnimation.Play();
	}

	public override void DieStart (UnitBase uBase)
	{
		base.DieStart (uBase);

		PlayClicp(dieClip);
		isStun = false;
	}

	public override void SetStun ()
	{
		base.SetStun ();

		PlayClicp(idleClip);
		isStun = true;

	}

	/// <summary>
	/// Does nothing when no special clip is assigned.
	/// </summary>
	public void SpecialAction(){
		if (specialClip != null) {
			PlayClicp(specialClip);
		}
	}

}
