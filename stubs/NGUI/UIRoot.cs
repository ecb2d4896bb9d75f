// Stand-in for NGUI's UIRoot: the top of a UI, with the width its layout was made for.
public class UIRoot : UnityEngine.MonoBehaviour
{
	public int manualWidth = 1280;
}
