/*
 * Scrollbar that changes its value by stepsIncrement when a move runs along its own axis, with
 * Left and Down subtracting and Right and Up adding. Moves across the axis are passed to the base
 * Scrollbar handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OneThingScrollbar : Scrollbar
{
	public float stepsIncrement = 0.01f;
    
    public override void OnMove(AxisEventData eventData)
    {
        if (direction == Direction.LeftToRight || direction == Direction.RightToLeft)
        {
            if (eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right)
            {
                value += eventData.moveDir == MoveDirection.Left ? -stepsIncrement : stepsIncrement;
                return;
            }
        }
        else if(direction == Direction.BottomToTop || direction == Direction.TopToBottom)
        {
            if (eventData.moveDir == MoveDirection.Up || eventData.moveDir == MoveDirection.Down)
            {
                value += eventData.moveDir == MoveDirection.Down ? -stepsIncrement : stepsIncrement;
                return;
            }
        }

        base.OnMove(eventData);
    }
}
