/*
 * Runs a chase light with two lamp sprites. One fades up to maxAlpha; as it starts to fade out,
 * the other moves to the next of quantity slots and fades up. Each ToDark starts the next
 * ToBright, so the chain repeats without end.
 */
using UnityEngine;
using DG.Tweening;

public class WallLamps : MonoBehaviour {
	[SerializeField]
	private SpriteRenderer lamp1;
	[SerializeField]
	private SpriteRenderer lamp2;
	[SerializeField]
	private int quantity;
	[SerializeField]
	private float maxAlpha;
	[SerializeField]
	private bool invert;


	private int current;
	private bool isLamp1;
	private SpriteRenderer nextLamp;
	private float timeToAnimate = 0.3f;

	void Awake()
	{
		lamp1.color = new Color(lamp1.color.r, lamp1.color.g, lamp1.color.b, 0);
		lamp2.color = new Color(lamp2.color.r, lamp2.color.g, lamp2.color.b, 0);
	}

	void Start () {
		current = 0;
		isLamp1 = true;
		ToBright(invert? lamp2 : lamp1);
	}

	void ToBright(SpriteRenderer lamp)
	{
		// Fades up over 0.3 s, then starts the fade-out and hands over to the other lamp.
		DOTween.To(() => lamp.color, x => lamp.color = x, new Color(lamp.color.r, lamp.color.g, lamp.color.b, maxAlpha), timeToAnimate).OnComplete(() => {
			ToDark(lamp);
		});
	}

	void ToDark(SpriteRenderer lamp)
	{
		DOTween.To(() => lamp.color, x => lamp.color = x, new Color(lamp.color.r, lamp.color.g, lamp.color.b, 0), timeToAnimate);
		nextLamp = lamp == lamp1 ? lamp2 : lamp1;
		current = current >= quantity - 1 ? 0 : current + 1;
		// Slots are 2 units apart in local x; with quantity 3 and no invert, x is 2, 0, -2 for
		// current 0, 1, 2, and with invert it is 0, 2, 4.
		nextLamp.transform.localPosition = new Vector3(invert? current*2 : 2 - current * 2, nextLamp.transform.localPosition.y, nextLamp.transform.localPosition.z);
		ToBright(nextLamp);
	}
}
