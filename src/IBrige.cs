using System;

/// <summary>
/// A door on a path that sinks to let units through and rises to block them again.
/// </summary>
public interface IBrige
{
	event Action UnBlockComplete;

	void Block();

	void UnBlock();
}
