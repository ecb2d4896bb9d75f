/*
 * Shows a flat, element-specific ring that grows when a unit is killed. Show runs the base
 * placement and lifts the effect 2 units. SwitchOnElement picks the child object for the element
 * and zeroes its scale. StartEffect tweens that child out to the AOE width on X and Z over
 * Duration, and the tween's completion calls StopEffect to hide both objects.
 */
using DG.Tweening;
using UnityEngine;

public class AOEOnKillVisualEffect : VisualEffect {

	public float Duration;

	public GameObject FireEffect;
	public GameObject WaterEffect;
	public GameObject AirEffect;
	public GameObject EarthEffect;
	public GameObject NoneEffect;

	GameObject ActiveObject;

	void Awake() {

	}

	public override void StartEffect() {
		this.gameObject.SetActive(true);
		ActiveObject.SetActive(true);
		// Y is tweened to 0, so the child stays flat, e.g. AOE 5 ends at scale (5, 0, 5).
		ActiveObject.transform.DOScale(new Vector3(this.AOE, 0, this.AOE), Duration).OnComplete(this.StopEffect).SetEase(Ease.InOutBack);
	}

	public override void StopEffect() {
		ActiveObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public override void Show(Vector3 pos, ElementType element, float aoe) {
		base.Show(pos, element, aoe);
		this.transform.position += new Vector3(0, 2, 0);
	}

	protected override void SwitchOnElement(ElementType element) {
		switch (element) {
			case ElementType.Air:
				ActiveObject = AirEffect;
				break;
			case ElementType.Earth:
				ActiveObject = EarthEffect;
				break;
			case ElementType.Fire:
				ActiveObject = FireEffect;
				break;
			case ElementType.None:
				ActiveObject = NoneEffect;
				break;
			case ElementType.Water:
				ActiveObject = WaterEffect;
				break;
			// Any other element leaves ActiveObject as it was before.
			default:
				break;
		}
		ActiveObject.transform.localScale = Vector3.zero;
	}
}
