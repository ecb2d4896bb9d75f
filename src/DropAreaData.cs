using System;
using UnityEngine;

/// <summary>
/// A saved drop area. point is the name of the path point it locks, or empty.
/// </summary>
[Serializable]
public class DropAreaData
{
	public short id;

	public string objectName;

	public string point;

	public Vector3 position;

	public Vector3 size;
}
