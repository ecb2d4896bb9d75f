// Stand-in for NGUI's UIScrollView: a panel's dragging; this stand-in draws no scroll bars.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	// Scroll bars would follow the panel's content here; there are none to update.
	public void UpdateScrollbars()
	{
	}
}
