/*
 * Serializable pair of ObjectItem lists for the base and exit paths.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct PathObjectItem
{
	public List<ObjectItem> basePath;

	public List<ObjectItem> exitPath;
}
