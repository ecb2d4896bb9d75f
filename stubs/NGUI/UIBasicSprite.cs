// Stand-in for NGUI's UIBasicSprite: the fill amount (0..1), its direction and the gradient of a sprite widget.
using UnityEngine;

public class UIBasicSprite : UIWidget
{
	[SerializeField] private float mFillAmount = 1f;
	public bool invert;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
