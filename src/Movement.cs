/*
 * Drives a unit along waypoint paths with a NavMeshAgent. FollowPath picks the nearest waypoint
 * and plans a path to it, then Update moves on to the next waypoint each time the agent comes
 * within MinDistance of the last sampled point. The fields hit, lastPosition and index carry this
 * progress between FollowPath, Update, CheckMovement and the "reloadMovement" coroutine. Update
 * also raises MoveStateChanged when IsMoving changes and handles off-mesh link jumps itself. The
 * agent stays disabled from Awake until FollowPath or MoveToTarget enables it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class Movement : MonoBehaviour, IMovement
{
	/// <summary>
	/// Only the HasFly setter applies the matching area mask and base offset, so setting this field
	/// directly leaves the agent's settings as they are.
	/// </summary>
	[SerializeField]
	private bool _hasFly;

	public virtual event Action MoveStateChanged;
    public const float AGENT_HEIGHT = 15.0f;
    public const float AGENT_ANGULAR_SPEED = 300.0f;
    public const float AGENT_ACCELERATION = 10000.0f;
    public const float AGENT_STOPPING_DISTANCE = 2.0f;
    public const float JUMPING_SPEED = 0.15f;

	/// <summary>
	/// The fly mask allows NavMesh areas 0 to 3, and the no-fly mask allows areas 0 to 2, so flying
	/// units get one extra area.
	/// </summary>
	public const int FLY_AREA_MASK = (1 << 0) | (1 << 1) | (1 << 2) | (1 << 3);
	public const int NO_FLY_AREA_MASK = (1 << 0) | (1 << 1) | (1 << 2);
	public const float FLY_BASE_OFFSET = 40.0f;
	public const float NO_FLY_BASE_OFFSET = 0.0f;
	public const int WalkableArea = 0;
	public const int FlyableArea = 4;

	[SerializeField]
	public NavMeshAgent agent;

	public bool IsMoving { get { return _isMoving; } }
	/// <summary>
	/// Holds IsMoving from the previous Update, so MoveStateChanged fires only on a frame where the
	/// value has changed.
	/// </summary>
	private bool LastMoveState = false;
	protected bool _isMoving;
	public bool IsFollowPath { get; set; }

	[ExposeProperty]
	public float MoveSpeed
	{
		get
		{
			return agent.speed;
		}
		set
		{
			agent.speed = value;
		}
	}

	public bool HasFly
	{
		get
		{
			return _hasFly;
		}
		set
		{
			_hasFly = value;
			agent.areaMask = _hasFly ? FLY_AREA_MASK : NO_FLY_AREA_MASK;
			agent.baseOffset = _hasFly ? FLY_BASE_OFFSET : NO_FLY_BASE_OFFSET;
		}
	}
	public GameObject GetLastVisitPoint { get; set; }

	public MyPath Path { get { return tmpPath; } set { tmpPath = value; } }

	private const float offset = 0.5f;
	private const float width = 0.1f;
	private const float height = 0.1f;
	private bool moveToPath;

	protected MyPath tmpPath;
	protected bool moveToTarget;
	protected ITarget _target;
	private NavMeshPath path;
	public static Transform CorePosition;
	public static Transform ExitPosotion;
	public static Vector3 SpawnPoint;
	private IEnumerator reloadEnum;
	public MyPath MovePath;
	public Vector3 Direction { get { return agent.velocity; } }
	public void Awake()
	{
		path = new NavMeshPath();
		// avoidancePredictionTime is a global NavMesh setting, so every agent in the scene is
		// affected, not just this one.
		NavMesh.avoidancePredictionTime = 5f;
		LastMoveState = false;
		agent = GetComponent<NavMeshAgent>();
		if (agent == null)
		{
			agent = gameObject.AddComponent<NavMeshAgent>();
		}
		agent.enabled = false;
		// Removed again in OnDestroy so the messenger does not call back into a destroyed
		// component.
		Messenger.AddListener("reloadMovement", ReloadMovement);
	}

	private void ReloadMovement()
	{
		// Unity cannot start a coroutine on an inactive GameObject. Any pending reload is stopped
		// first, so at most one runs.
		if (gameObject.activeInHierarchy)
		{
			if (reloadEnum != null)
				StopCoroutine(reloadEnum);
			reloadEnum = reload();
			StartCoroutine(reloadEnum);
		}
	}

	private IEnumerator reload()
	{
		// Runs only while automatic link traversal is on and the game is not paused. It waits two
		// end-of-frame yields before replanning toward lastPosition.
		if (agent.autoTraverseOffMeshLink && Time.timeScale != 0)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();//end of frame

			if (agent.enabled)
			{
				// The path is recalculated toward the last sampled waypoint using the agent's area mask.
				NavMesh.CalculatePath(transform.position, lastPosition, agent.areaMask, path);
				yield return new WaitForEndOfFrame();
				agent.SetPath(path);
				agent.isStopped = false;
			}
		}
	}

	public void OnDestroy()
	{
		Messenger.RemoveListener("reloadMovement", ReloadMovement);
	}

	public virtual void Die_Uninit()
	{
		StopMovement();
		if (agent != null)
		{
			agent.enabled = false;
		}
		if (reloadEnum != null)
			StopCoroutine(reloadEnum);
	}

	public virtual void FollowPath(MyPath pathM)
	{
		// The path is planned from the waypoint list chosen by MoveToExit. The nearest index is
		// sampled within 1 unit on the agent's area mask. If sampling fails, the old contents of
		// path are applied again.
		bool WasMoving = IsMoving;
		agent.enabled = true;
		StopMovement();
		IsFollowPath = true;
		_isMoving = true;
		agent.ResetPath();
		index = GetNearestindex(MoveToExit ? tmpPath.ExitPath.ToArray() : tmpPath.BasePath.ToArray());
		if (transform == null)
			return;
		if (tmpPath.ExitPath[index] == null)
			return;
		if (tmpPath.BasePath[index] == null)
			return;

		if (NavMesh.SamplePosition(MoveToExit ? tmpPath.ExitPath[index].position : tmpPath.BasePath[index].position, out hit, 1.0f, agent.areaMask))
		{
			lastPosition = hit.position;
			NavMesh.CalculatePath(transform.position, lastPosition, agent.areaMask, path);
			// Advancing here makes Update aim at the following waypoint once the agent reaches
			// this one.
			index++;
		}


		agent.SetPath(path);
	}

	/// <summary>
	/// Returns the index after the first point i where the agent, measured at point i's height, is
	/// closer to i than i is to i+1. For points at x=0, 10 and 20, an agent at x=3 gives 1, and an
	/// agent at x=25 gives the last index, 2.
	/// </summary>
	private int GetNearestindex(Transform[] points)
	{

		for (int i = 0; i < points.Length - 1; i++)
		{
			if (transform == null)
				continue;
			tmpPosition = transform.position;
			if (points[i] != null)
			{
				tmpPosition.y = points[i].position.y;
				if (Vector3.Distance(tmpPosition, points[i].position) < Vector3.Distance(points[i + 1].position, points[i].position))
				{
					return i + 1;
				}
			}

		}

		return points.Length - 1;
	}

	public void GoToSpawner()
	{

		// Only acts when the agent is enabled and on the NavMesh. Otherwise the current path is
		// kept.
		if (agent.isActiveAndEnabled && agent.isOnNavMesh)
		{
			agent.ResetPath();

			// The spawner is treated as the last exit waypoint, and GoToCore uses the first one.
			lastPosition = tmpPath.ExitPath[tmpPath.ExitPath.Count - 1].position;
			NavMesh.CalculatePath(transform.position, lastPosition, agent.areaMask, path);

			agent.SetPath(path);
		}
	}
	public void GoToCore()
	{
		if (agent.isActiveAndEnabled && agent.isOnNavMesh)
		{
			agent.ResetPath();

			lastPosition = tmpPath.ExitPath[0].position;
			NavMesh.CalculatePath(transform.position, lastPosition, agent.areaMask, path);

			agent.SetPath(path);
		}
	}
	/// <summary>
	/// The most recently sampled waypoint position. Update compares the agent's position with it to
	/// decide when to advance.
	/// </summary>
	private NavMeshHit hit;
	private Vector3 lastPosition;
	public bool MoveToExit { get; set; }
	public virtual void MoveToTarget(ITarget target)
	{
		// Only the flags and target are set here. The agent's path is not changed by this call.
		agent.enabled = true;
		StopMovement();
		_isMoving = true;
		agent.isStopped = false;
		_target = target;
		moveToTarget = true;
	}

	protected virtual void Update()
	{
		if (LastMoveState != IsMoving)
		{
			MoveStateChanged?.Invoke();
		}
		// When the agent is within 0.5 of the sampled waypoint, index is clamped to the list's
		// last entry. At the end of the list the final waypoint is therefore sampled again rather
		// than going out of range.
		if (agent.isActiveAndEnabled && Vector3.Distance(agent.nextPosition, hit.position) < MinDistance)
		{
			index = MoveToExit ? Math.Min(tmpPath.ExitPath.Count - 1, index) : Math.Min(tmpPath.BasePath.Count - 1, index);
			if (NavMesh.SamplePosition(MoveToExit ? tmpPath.ExitPath[index].position : tmpPath.BasePath[index].position, out hit, 1.0f, agent.areaMask))
			{
				lastPosition = hit.position;
				NavMesh.CalculatePath(transform.position, lastPosition, agent.areaMask, path);
				index++;
			}
			agent.SetPath(path);
		}

		LastMoveState = IsMoving;
		// Off-mesh links are crossed at once. Listeners get the link's start and end transforms,
		// the agent is placed at the link end, it turns toward the next path corner, and then it
		// resumes.
		if (agent.isOnOffMeshLink && agent.autoTraverseOffMeshLink)
		{
			agent.isStopped = true;
			Messenger<Movement, Transform, Transform>.Broadcast("evvent_if_movement_jump", this, agent.currentOffMeshLinkData.offMeshLink.startTransform, agent.currentOffMeshLinkData.offMeshLink.endTransform, MessengerMode.DONT_REQUIRE_LISTENER);
			agent.nextPosition = agent.currentOffMeshLinkData.endPos;

			if (agent.path.corners != null && agent.path.corners.Length > 1)
			{
				agent.transform.LookAt(agent.path.corners[1]);
			}

			agent.CompleteOffMeshLink();
			agent.isStopped = false;
		}
	}

	public virtual void StopMovement()
	{
		moveToTarget = false;
		IsFollowPath = false;
		_isMoving = false;
		// isStopped is only set on an active agent placed on the NavMesh, because Unity rejects it
		// otherwise.
		if (agent.isActiveAndEnabled && agent.isOnNavMesh)
		{
			agent.isStopped = true;
		}
	}
	public void ContinuePath()
	{
		// Picks the nearest waypoint again from the stored path instead of resuming at the old
		// index.
		FollowPath(tmpPath);
	}

	private Vector3 tmpPosition;
	public void CheckMovement()
	{
		// If the path is missing or invalid, the agent heads for lastPosition. If it is off the
		// NavMesh, it is snapped to the closest edge within 1 unit and sent there again.
		if (agent.isActiveAndEnabled)
		{
			if (agent.pathStatus == NavMeshPathStatus.PathInvalid || !agent.hasPath)
			{
				agent.SetDestination(lastPosition);
				agent.isStopped = false;
			}
			if (!agent.isOnNavMesh)
			{
				NavMeshHit hit;
				if (NavMesh.FindClosestEdge(transform.position, out hit, 1))
				{
					transform.position = hit.position;
					agent.SetDestination(lastPosition);
					agent.isStopped = false;
				}
			}
		}
	}
	/// <summary>
	/// The next waypoint to sample. It is shared by FollowPath and Update.
	/// </summary>
	private int index;
	public const float MinDistance = 0.5f;
}
