/*
 * A node in a movement graph whose listMovePoints holds the points a mover can step to next. It
 * also keeps type, block, busy and visited flags. With Debugging on, the scene view draws an arrow
 * to each linked point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathPoint : MonoBehaviour
{
    public bool IsBlock;

    public bool Debugging;

    [SerializeField]
    private PathPointType type;

    public PathPointType Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    [SerializeField]
    public List<PathPoint> listMovePoints = new List<PathPoint>();

    public List<PathPoint> MoveList
    {
        get
        {
            return listMovePoints;
        }
    }

    public bool IsVisited;
    public bool IsBusy;

    /// <summary>
    /// Ignores a point already in the list, so no link is stored twice.
    /// </summary>
    public void AddPathPoint(PathPoint value)
    {
        if (!listMovePoints.Contains(value))
        {
            listMovePoints.Add(value);
        }
    }

    void OnDrawGizmos()
    {
        if (Debugging)
        {
            foreach (PathPoint item in listMovePoints)
            {
                if (item == null)
                {
                    continue;
                }

                Vector3 direction = item.transform.position - transform.position;
                // The arrow is shortened by 0.4 units so its tip stops short of the target point
                // instead of reaching its centre.
                DrawArrow.ForGizmo(transform.position, direction - (direction.normalized * 0.4f), Color.green, 1, 20);
            }
        }
    }
}
