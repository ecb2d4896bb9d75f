using UnityEngine;

/// <summary>
/// Attacks aimed at a point rather than a target.
/// </summary>
public interface IAttackerInfo
{
	bool Attack(Vector3 targetPoint, ITarget alreadyDamagedTarget = null);
}
