/*
 * Direction aiming mode that builds one straight trajectory per grid direction from the shooter,
 * then lets cursor input choose among them. Init reads the shooter, range, starting direction and
 * level from the dictionary, traces each line with Brezenham.MakeLine and cuts it with
 * Ray.Restrict against the map layer. A nonzero border widens each direction with parallel lines.
 * ChooseDirection, called from Init and from both cursor methods, sets trajectory and puts the
 * cursor on its last point.
 */
using System;
using System.Collections.Generic;
using Object = System.Object;
using UnityEngine;

public class DirectionTargeting : BaseMode
{
    public enum Boundary { MAP = Targeting.DIRECTION_AIM }

    /// <summary>
    /// These indices address trajs, which Init fills in the order of SquareGrid.DIRS.
    /// </summary>
    private const int BOTTOM = 1;
    private const int LEFT = 2;
    private const int TOP = 3;

    private List<Vector2[]> trajs;
    private Vector2 shooter;
	private static int RIGHT = 0;

	private bool shooting;

	public DirectionTargeting() { }

    public DirectionTargeting(GameObject trajectorySymbol)
    {
        this.trajectorySymbol = trajectorySymbol;
    }

    public override void Init(Dictionary<string, Object> dict)
    {
        shooter = (Vector2)dict["shooter"];
        int range = (int)dict["range"];
		Vector3 dir = (Vector3)dict["dir"];
        Level level = (Level)dict["level"];
		shooting = false;
		Object o = null;
		// "shooting" and "border" are optional keys; without them shooting is false and border is
		// 0.
		if (dict.TryGetValue("shooting", out o))
		{
			shooting = (bool)o;
		}
		int shooterX = (int)shooter.x;
        int shooterY = (int)shooter.y;
		int border = 0;
		if (dict.ContainsKey("border"))
		{
			border = (int)dict["border"];
		}
        Ray ray = new Ray();
        ray.SetBorders(0, 0, level.width, level.height);
        trajs = new List<Vector2[]>();
        for (int direction = 0; direction < 4; direction++)
        {
            float k = SquareGrid.DIRS[direction].x;
            float l = SquareGrid.DIRS[direction].y;
            var tr = ray.Restrict(Brezenham.MakeLine(shooter, new Vector3(shooterX + range * k, shooterY + range * l), true), level.mapLayer, shooting);
			if (border == 0)
			{
				trajs.Add(tr);
			}
			else
			{
				List<Vector2[]> list = new List<Vector2[]>();
				int total = tr.Length;
				int maxLength = total;
				list.Add(tr);
                // Each pass adds two lines shifted one more cell to either side, across the
                // direction of travel: for a horizontal direction l is 0, so the shift lands on y.
                // With border 2 the merged trajectory holds five lines.
                for (int offset = 0; offset < border; offset++)
                {
					float offsetX = (offset + 1) * l;
					float offsetY = (offset + 1) * k;
					var tr2 = ray.Restrict(Brezenham.MakeLine(new Vector3(shooter.x + offsetX, shooter.y + offsetY), new Vector3(shooterX + range * k + offsetX, shooterY + range * l + offsetY), true), level.mapLayer, shooting);
					total += tr2.Length;
                    if (tr2.Length > maxLength) maxLength = tr2.Length;
					list.Add(tr2);
					var tr3 = ray.Restrict(Brezenham.MakeLine(new Vector3(shooter.x - offsetX, shooter.y - offsetY), new Vector3(shooterX + range * k - offsetX, shooterY + range * l - offsetY), true), level.mapLayer, shooting);
					total += tr3.Length;
                    if (tr3.Length > maxLength) maxLength = tr3.Length;
                    list.Add(tr3);
                }
				var merged = new Vector2[total];
				int index = 0;
				// Interleaves the lines by step: the i-th point of every line comes before any
				// (i+1)-th point, and lines that run out drop out, so index ends exactly at total.
				for (int i = 0; i < maxLength; i++)
				{
					foreach (var v in list)
					{
                        if (i < v.Length)
                        {
							merged[index] = v[i];
							index++;
                        }
					}
				}
				trajs.Add(merged);
			}
        }
		ChooseDirection((int)dir.x, (int)dir.y);
    }

    public override float MoveCursor(int x, int y)
    {
        ChooseDirection(x, y);
        DrawTrajectory();
        return inputDelay;
    }

    public override float MoveCursorToPosition(int x, int y)
    {
        int xx = x - (int)shooter.x;
        int yy = y - (int)shooter.y;
        ChooseDirection(xx, yy);
        DrawTrajectory();
        return inputDelay;
    }

    void ChooseDirection(int x, int y)
    {
        // Equal magnitudes set both flags, so the sign of x is checked first: (-1, -1) picks LEFT
        // and (2, -1) picks RIGHT. With (0, 0) nothing matches and the previous trajectory stays.
        bool horizontal = Mathf.Abs(x) > Mathf.Abs(y);
        bool vertical = Mathf.Abs(x) < Mathf.Abs(y);
        if (!horizontal && !vertical) horizontal = vertical = true;
        if (x < 0 && horizontal)
        {
			trajectory = trajs[LEFT];
        }
        else if (x > 0 && horizontal)
        {
            trajectory = trajs[RIGHT];
        }
        else if (y < 0 && vertical)
        {
            trajectory = trajs[BOTTOM];
        }
        else if (y > 0 && vertical)
        {
            trajectory = trajs[TOP];
        }
        if (trajectory == null)
        {
            trajectory = trajs[RIGHT];
        }
        cursorPosition = trajectory[trajectory.Length-1];
    }

    public override float NextTarget(int direction)
    {
		// Target cycling does nothing in this mode and asks for no input delay.
		return 0;
    }

	public override Vector2[] GetTrajectoryForTarget(Vector2 target)
	{
        // Returns the first stored trajectory that contains the target, or an empty array if none
        // does.
        foreach (var tr in trajs)
        {
            foreach (var t in tr)
            {
                if (target == t) return tr;
            }
        }
        return new Vector2[0];
	}
}
