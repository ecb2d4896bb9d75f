using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A saved node of an extra path: its name, place and the names of the nodes it leads to.
/// </summary>
[Serializable]
public class DopPathPoint
{
	public string name;

	public List<string> dopPathPoints;

	public Vector3 position;

	public PathPointType type;

	public Quaternion rotation;
}
