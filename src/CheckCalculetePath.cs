/*
 * Finds whether a connected route of free cells runs from the top-left cell of a 9 by 6 grid of
 * drop areas down to the last row. Awake indexes the DropArea children by row and column.
 * CheckCalculete clears every visited flag and then starts a depth-first search at (0, 0).
 */
using UnityEngine;

public class CheckCalculetePath : MonoBehaviour
{
    public static CheckCalculetePath Link;
    private const string TAG = "CheckCalculetePath";
    [SerializeField]
    private Transform startPosition;
    [SerializeField]
    private Transform stopPosition;
    [SerializeField]
    private GameObject DropAreaPanel;
    public bool isCalculated;

    private DropArea[,] dropAreas = new DropArea[9,6];

    void Awake()
    {
        Link = this;
        var __dropAreas = DropAreaPanel.GetComponentsInChildren<DropArea>();
        foreach (var item in __dropAreas)
        {
            // Areas whose row or column falls outside the 9 by 6 array are skipped rather than
            // stored.
            if (dropAreas.GetLength(0) > item.Ypos && dropAreas.GetLength(1) > item.Xpos)
            {
                dropAreas[item.Ypos, item.Xpos] = item;
            }
        }
    }

    /// <summary>
    /// Depth-first search that tries down, up, left, then right. It marks cells visited so no cell
    /// is entered twice, and a cell that is unavailable or busy blocks the route. Reaching row 8
    /// returns true before any bounds or cell check runs.
    /// </summary>
    bool CalculetePath(int i, int j)
    {
        if (i == dropAreas.GetLength(0) - 1)
        {
            return true;
        }
        if(i <0 || i>= (dropAreas.GetLength(0)) || j<0 || j>= dropAreas.GetLength(1))
        {
            return false;
        }
        DropArea d = dropAreas[i, j];
        if (!d.Availiable || d.IsBusy || d.IsVisited)
        {
            return false;
        }
        d.IsVisited = true;
        bool res = false;
        res = CalculetePath(i + 1, j);
        
        if (!res)
        {
            res = CalculetePath(i - 1, j);
            
            if (!res)
            {
                res = CalculetePath(i, j - 1);
                
                if (!res)
                {
                    res = CalculetePath(i, j + 1);
                    
                }

            }

        }
     
            return res;
    }

    public bool CheckCalculete()
    {
        var dAreas = dropAreas;
        var rowCount = dAreas.GetLength(0);
        var columnCount = dAreas.GetLength(1);
        for (int i = 0; i < rowCount; i++)
        {

            for (int j = 0; j < columnCount; j++)
            {
                var d = dAreas[i, j];

                d.IsVisited = false;
            }
        }
        return CalculetePath(0, 0);
    }
}
