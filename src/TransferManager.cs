/*
 * Answers "item transfer requested" events whose code matches `code` with "item transfer granted".
 * The reply carries whether this container accepts items, its Collapser's next item position and
 * its own anchored position. Subclasses choose which action a transfer out of this drawer
 * performs. transferAvailable starts true and is later set by each CollapsibleDrawer redraw.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TransferManager : MonoBehaviour {

    public string code;
    public bool transferAvailable;

    private RectTransform rectTransform;
    private Collapser collapser;

    public abstract IAction TransferAction(Item item);

    private void Awake() {
        rectTransform = GetComponent<RectTransform>();
        collapser = GetComponent<Collapser>();
        transferAvailable = true;
    }

    private void OnEnable() {
        EventManager.StartListeningOneArg("item transfer requested", TransferRequestListener);
    }

    private void OnDisable() { 
        EventManager.StopListeningOneArg("item transfer requested", TransferRequestListener);
    }

    private void TransferRequestListener(object arg) {
        string transferCode = (string)arg;
        // Requests for other codes are ignored, so only the matching container replies.
        if (transferCode.Equals(code)) {
            EventManager.TriggerEvent("item transfer granted", new Dictionary<string, object> { { "granted", transferAvailable }, 
                                        { "position", collapser.NextItemPosition() }, { "container", rectTransform.anchoredPosition } });
        }
    }
}
