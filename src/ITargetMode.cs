/*
 * Cursor targeting: it is set up from a dictionary, moves the cursor or cycles through targets,
 * and builds, draws and clears trajectories.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ITargetMode {
	void Init (Dictionary<string, object> dict);
	void Update (float dt);
	float MoveCursor (int x, int y);
	float MoveCursorToPosition (int x, int y);
	float NextTarget (int direction);
	Vector2[] GetTrajectory ();
    Vector2[] GetSecondaryTrajectory();
    void MakeTrajectory ();
	void DrawTrajectory ();
	void Clear ();
}
