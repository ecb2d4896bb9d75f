// Stand-in for NGUI's UIGrid: lays its active children out in rows of maxPerLine cells (0: one row), left to right, top to bottom.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;

	public void Reposition()
	{
		int index = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			int x = maxPerLine > 0 ? index % maxPerLine : index;
			int y = maxPerLine > 0 ? index / maxPerLine : 0;
			child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
			index++;
		}
	}
}
