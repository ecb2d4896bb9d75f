// Stand-in for NGUI's UIRect: the base of widgets and panels, with an alpha and the nearest UI rect above it.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public UIRect parent
	{
		get { return transform.parent == null ? null : transform.parent.GetComponentInParent<UIRect>(); }
	}
}
