// Stand-in for NGUI's UIPanel: keeps its depth, alpha and clip region (x, y centre; z, w size) with its offset.
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;
	public Vector2 clipOffset;
	public Vector4 clipRange;
	[SerializeField] private float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// The clip region's size, or the screen's when the panel does not clip.
	public Vector2 GetViewSize()
	{
		if (clipRange.z > 0f && clipRange.w > 0f)
			return new Vector2(clipRange.z, clipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}
}
