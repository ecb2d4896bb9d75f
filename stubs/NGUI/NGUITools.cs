// Stand-in for NGUI's NGUITools: adding a prefab's copy under a parent, and bringing a UI object in front.
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Raises the object's panels (or, without panels, its widgets) above every other one.
	public static void BringForward(GameObject go)
	{
		UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
		if (panels.Length > 0)
		{
			int shift = Object.FindObjectsOfType<UIPanel>().Concat(panels).Max(p => p.depth) - panels.Min(p => p.depth) + 1;
			foreach (UIPanel p in panels)
				p.depth += shift;
			return;
		}
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
		if (widgets.Length == 0)
			return;
		int widgetShift = Object.FindObjectsOfType<UIWidget>().Concat(widgets).Max(w => w.depth) - widgets.Min(w => w.depth) + 1;
		foreach (UIWidget w in widgets)
			w.depth += widgetShift;
	}
}
