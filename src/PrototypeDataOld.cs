/*
 * Holds serializable prototype data: a basis, an element, an id, a list of upgrades and five mode
 * strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PrototypeDataOld
{
	public Basis MyBasis;
	public Element MyElement;

	public string PrototypeId;
	public List<Upgrade> MyUpgrades = new List<Upgrade>();

	public string[] MyModes = new string[5];

	public PrototypeDataOld() { }

	public PrototypeDataOld(string id, Basis b = null)
	{
		MyBasis = b;
		PrototypeId = id;
		// The parameterless constructor leaves all five mode slots null; this one sets them to
		// empty strings and the element to the None entry from the database.
		for (int i = 0; i < 5; i++)
		{
			MyModes[i] = string.Empty;
		}
		MyElement = ScriptableObjectDatabase.GetElementS(ElementType.None);
	}
}
