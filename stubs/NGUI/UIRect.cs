// Stand-in for NGUI's UIRect: the base of widgets and panels, with an alpha and the nearest UI rect above it.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	// The nearest rect above, whether or not its object is active: a rect keeps its parent while hidden.
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
				if (t.GetComponent<UIRect>() is UIRect rect) return rect;
			return null;
		}
	}
}
