/*
 * Each LateUpdate copies the player's local x and y onto this object, keeping its starting z, and
 * raises "mouse move" with the cursor position when it moves while the cursor shows.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    public Transform player;

    private Transform cachedTransform;

    private Vector3 buffer;

    private void Start()
	{
		cachedTransform = base.transform;
		// Z is captured once here; later frames change only x and y.
		buffer.z = cachedTransform.localPosition.z;
	}

	private void LateUpdate()
	{
		if (!(player != null))
		{
			return;
		}
		// The position write and event are skipped while the player hasn't moved.
		if (buffer.x != player.localPosition.x || buffer.y != player.localPosition.y)
		{
			buffer.x = player.localPosition.x;
			buffer.y = player.localPosition.y;
			cachedTransform.localPosition = buffer;
			if (Cursor.visible)
			{
				EventManager.TriggerEventOneArg("mouse move", Input.mousePosition);
			}
		}
	}
}
