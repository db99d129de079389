/*
 * Runs a unit's per-turn behaviour: it gathers every ITurnListener among the GameObject's
 * children, orders them by Priority, and calls each one in turn when ExecuteTurn runs. A rescan
 * can happen at once or be deferred to the end of the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TurnExecutor : MonoBehaviour {

    public string[] visibleListeners;
    ITurnListener[] listeners;

    public interface ITurnListener {
        void TurnAction();
        int Priority { get; }
    }

    void Awake() {
        ScanComponentsImmediately();
    }

    public void ScanComponents() {
        StartCoroutine(ScanNextFrame());
    }

    public void ScanComponentsImmediately() {
        var list = new List<ITurnListener>(GetComponentsInChildren<ITurnListener>());
        // OrderBy sorts ascending and is stable, so lower Priority runs first and ties keep
        // component order.
        listeners = list.OrderBy(listener => listener.Priority).ToArray();
    }

    IEnumerator ScanNextFrame() {
        // Waiting for the end of the frame lets components added earlier in the frame be included
        // in the rescan.
        yield return new WaitForEndOfFrame();
        ScanComponentsImmediately();
    }

    public void ExecuteTurn(Actor actor) {
        foreach (var listener in listeners) {
            // Skips listeners that are null or destroyed Unity objects, which compare equal to
            // null through Unity's overloaded ==.
            if (listener != null && !(listener is UnityEngine.Object && (UnityEngine.Object)listener == null)) {
                listener.TurnAction();
                if (actor.status.isDead) {
                    // Once the actor dies, the remaining listeners don't run.
                    break;
                }
            }
        }
    }
}
