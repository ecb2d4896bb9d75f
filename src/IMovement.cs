using System;

public interface IMovement
{
	float MoveSpeed { get; set; }

	/// <summary>
	/// True while the unit walks back along the exit route instead of toward the core.
	/// </summary>
	bool MoveToExit { get; set; }

	/// <summary>
	/// The path FollowPath and ContinuePath walk; set by the base when it spawns.
	/// </summary>
	MyPath Path { get; set; }

	void FollowPath(MyPath pathM);

	void ContinuePath();

	void MoveToTarget(ITarget target);

	void StopMovement();

	void CheckMovement();

	void Die_Uninit();
}
