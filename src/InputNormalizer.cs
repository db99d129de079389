using UnityEngine;
using Rewired;

/// <summary>
/// Maps a stick or keys onto one of five values: zero or a single unit cardinal step.
/// </summary>
public class InputNormalizer{
    /// <summary>
    /// Normalizes directional input, i.e. forces the analog stick to record input cardinally.
    /// </summary>
    public Vector2 GetAxis2d(Player player, int axis1Id, int axis2Id)
    {
        // Each axis below 0.25 in magnitude counts as 0, which gives a dead zone.
        float threshold = 0.25f;

        float axis = player.GetAxis(axis1Id);
        int axisX = 0;
        if (axis > threshold)
        {
            axisX = 1;
        }
        else if (axis < -threshold)
        {
            axisX = -1;
        }

        float axis2 = player.GetAxis(axis2Id);
        int axisZ = 0;
        if (axis2 > threshold)
        {
            axisZ = 1;
        }
        else if (axis2 < -threshold)
        {
            axisZ = -1;
        }

        if(axisX != 0 || axisZ != 0)
        {
            //If the horizontal axis is at least as predominant as the vertical axis
            if (Mathf.Abs(axis) >= Mathf.Abs(axis2))
            {
                axisZ = 0;
            }
            else // The vertical axis is more predominant than the horizontal axis
            {
                axisX = 0;
            }
        }

        return new Vector2(axisX, axisZ);
    }
}
