/*
 * Base targeting mode that holds a cursor, a trajectory of grid points and the marker objects
 * drawn for it. Subclasses fill trajectory, and DrawTrajectory replaces the old markers with one
 * copy of trajectorySymbol per point. NextTarget moves the cursor through targets and redraws, and
 * the float returned by the cursor methods is the delay before more input is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseMode : ITargetMode
{
    protected GameObject trajectorySymbol;
    protected GameObject[] trajectorySymbols;
    protected Vector2 cursorPosition;
    protected float timePile;
    protected Vector2[] trajectory;
    protected List<Vector2> targets;
    protected int targetIndex = 0;
    protected float inputDelay = 0.1f;
    public BaseMode()
    {
        trajectorySymbols = new GameObject[0];
    }
    public virtual void Init(Dictionary<string, object> dict)
    {

    }

    public virtual void Update(float dt) 
    {
       
    }

    public virtual float MoveCursor(int x, int y)
    {
        return 0;
    }

    public virtual float MoveCursorToPosition(int x, int y)
    {
        return inputDelay;
    }

    public virtual float NextTarget(int direction)
    {
        if (targets != null && targets.Count > 0)
        {
            targetIndex += direction;
            // Wraps both ways: with 3 targets, stepping +1 from index 2 gives 0, and stepping -1
            // from 0 gives 2.
            targetIndex = targetIndex < 0 ? targets.Count - 1 : targetIndex % targets.Count;
            if (targetIndex < targets.Count)
            {
                cursorPosition = targets[targetIndex];
            }
            MakeTrajectory();
            DrawTrajectory();
        }
        return inputDelay;
    }

    public virtual void MakeTrajectory() { }

    public virtual void DrawTrajectory()
    {
        trajectorySymbols = MakeObjects(this.trajectorySymbol, trajectorySymbols, trajectory);
    }

    /// <summary>
    /// Destroys every old instance before creating new ones, and treats the first Vector2.zero in
    /// positions as the end of the list, so points after it get no marker.
    /// </summary>
    protected GameObject[] MakeObjects(GameObject symbol, GameObject[] instances, Vector2[] positions)
    {
        for (int i = 0; i < instances.Length; i++)
        {
            UnityEngine.Object.Destroy(instances[i].gameObject);
        }
        int length = positions.Length;
        for (int i = 0; i < length; i++)
        {
            if (positions[i] == Vector2.zero)
            {
                length = i;
                break;
            }
        }
        instances = new GameObject[length];
        for (int i = 0; i < length; i++)
        {

            instances[i] = UnityEngine.Object.Instantiate(symbol, positions[i], Quaternion.identity);
        }
        return instances;
    }

    public Vector2[] GetTrajectory()
    {
        return trajectory;
    }
    public virtual Vector2[] GetSecondaryTrajectory()
    {
        return new Vector2[0];
    }

    public virtual void Clear()
    {
        ClearSymbols(trajectorySymbols);
    }

    protected void ClearSymbols(GameObject[] symbols)
    {
        for (int i = 0; i < symbols.Length; i++)
        {
            UnityEngine.Object.Destroy(symbols[i].gameObject);
        }
    }
    /// <summary>
    /// By default the trajectory for a target is only the target itself.
    /// </summary>
    public virtual Vector2[] GetTrajectoryForTarget(Vector2 target)
    {
		return new Vector2[] { target };
    }
}
