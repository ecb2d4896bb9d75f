// Stand-in for NGUI's UILabel: a widget that keeps its text.
public class UILabel : UIWidget
{
	[UnityEngine.SerializeField] private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
