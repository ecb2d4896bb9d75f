/*
 * Serializable placement record holding a name, transform data, lightmap arrays and three integer
 * ids.
 */
using System;
using UnityEngine;

[Serializable]
public struct ObjectItem
{
	public string objectName;

	public Vector3 position;

	public Vector3 scale;

	public Quaternion rotation;

	public Vector4[] lightmapOffsetScale;

	public int[] lightmapIndex;

	public int myId;

	public int dopId;

	public int dopId2;
}
