/*
 * Changes the main camera's orthographic size from the Zoom input axis or, while that axis is
 * idle, from a two-finger pinch, and stores the result in Persistence.zoom. The pointer handlers
 * keep touches in press order for Update to read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using Rewired;

public class Zoom : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public float zoomSpeed = 0.01f;
	public float minZoom = 4.5f;
	public float maxZoom = 15.5f;

	private Dictionary<int, PointerEventData> pointers;
	private List<int> ids;
	private float accumulatedZoom;
	private Player player;

	void Start () {
		pointers = new Dictionary<int, PointerEventData>();
		ids = new List<int>();
		accumulatedZoom = 0;
		player = ReInput.players.GetPlayer(0);

		// A stored zoom of zero or less keeps the camera's own size.
		if (Persistence.zoom > 0)
        {
            Camera.main.orthographicSize = Persistence.zoom;
        }
	}

	public void OnPointerDown (PointerEventData eventData) {
		int id = eventData.pointerId;

		// Removing first moves a repeated id to the end and keeps Dictionary.Add from throwing on
		// a duplicate key.
		ids.Remove (id);
		ids.Add (id);

		pointers.Remove(id);
		pointers.Add(id, eventData);
	}

	public void OnPointerUp (PointerEventData eventData) {
		int id = eventData.pointerId;

		ids.Remove (id);
		pointers.Remove(id);
	}

	void Update () {
		float scroll = player.GetAxis (RewiredConsts.Action.Zoom);
		if (scroll != 0 && InputRuler.instance.IsActionAllowed(RewiredConsts.Action.Zoom)) {
			// A mouse scroll changes the size by half the axis value and other controllers by a
			// fifth; the result is clamped and rounded to one decimal.
			float target = Camera.main.orthographicSize + scroll / (ReInput.controllers.GetLastActiveController().type == ControllerType.Mouse ? 2 : 5);
			target = Mathf.Clamp (target, minZoom, maxZoom);
			Camera.main.orthographicSize = (float)Math.Round (target, 1);
            Persistence.zoom = Camera.main.orthographicSize;
        } else {
			if (pointers.Count == 2)
			{
				PointerEventData ped0 = pointers[ids[0]];
				PointerEventData ped1 = pointers[ids[1]];

				Vector2 prev0 = ped0.position - ped0.delta;
				Vector2 prev1 = ped1.position - ped1.delta;

				float prevMagnitude = (prev0 - prev1).magnitude;
				float currentMagnitude = (ped0.position - ped1.position).magnitude;

				// Positive when the fingers move together, which enlarges the orthographic size.
				float doubleDifference = prevMagnitude - currentMagnitude;
				accumulatedZoom += doubleDifference * zoomSpeed;

				float abs = Mathf.Abs (accumulatedZoom);
				const float limit = 0.1f;
				
				if (abs >= limit)
				{
					// Applies whole steps of 0.1 and keeps the remainder: an accumulated 0.27
					// applies 0.2 and leaves 0.07.
					float light = accumulatedZoom / abs * Mathf.Floor (abs / limit) * limit;
					float target = Camera.main.orthographicSize + light;
					target = Mathf.Clamp (target, minZoom, maxZoom);
					accumulatedZoom -= light;
					Camera.main.orthographicSize = target;
                    Persistence.zoom = Camera.main.orthographicSize;
                }
			}
		}
	}
}
