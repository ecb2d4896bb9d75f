// Stand-in for NGUI's UIAtlas: the names of the sprites it holds.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public List<string> spriteList = new List<string>();

	public BetterList<string> GetListOfSprites()
	{
		BetterList<string> names = new BetterList<string>();
		names.AddRange(spriteList);
		return names;
	}
}
