using UnityEngine;

/// <summary>
/// What listeners of the spawn and death messages read about an object.
/// </summary>
public interface IBaseInfo
{
	ITarget myTarget { get; }

	Vector3 GlobalPosition { get; }
}
