/*
 * Moves a drawer button's item to another drawer after a request-and-grant exchange. Commence
 * posts "item transfer requested" with destination and listens once for "item transfer granted". A
 * refusal shakes the item sideways. A grant slides it to the position the receiving manager
 * reports, then posts "unblock input" with action and puts the item back at its start.
 * transferInProgress blocks further Commence calls until either animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemTransfer : MonoBehaviour {

    public string destination;
    public bool transferable;
    public IAction action;

    public RectTransform item;
    public float shiverTime;
    public int shiverSteps;
    public AnimationCurve shiverCurve;

    public float transferTime;
    public int transferSteps;
    public AnimationCurve transferCurve;

    private bool transferInProgress = false;

    public int shiverDx;

    public void Commence() {
        if (!transferable || transferInProgress) return;
        transferInProgress = true;
        // Subscribing before posting the request lets a reply sent during the trigger call still
        // reach this listener.
        EventManager.StartListening("item transfer granted", TransferGrantedListener);
        EventManager.TriggerEventOneArg("item transfer requested", destination);
    }

    private void OnDisable() {
        EventManager.StopListening("item transfer granted", TransferGrantedListener);
    }

    private void TransferGrantedListener(Dictionary<string, object> args) {
        // Unsubscribes on the first reply, so each request handles exactly one grant or refusal.
        EventManager.StopListening("item transfer granted", TransferGrantedListener);
        bool granted = (bool)args["granted"];
        if (!granted) {
            StartCoroutine(Shiver());
        } else {
            Vector2 startPosition = GetComponent<RectTransform>().anchoredPosition;
            Vector2 itemStartPosition = item.anchoredPosition;
            Vector2 myParentPosition = transform.parent.GetComponent<RectTransform>().anchoredPosition;
            Transform myParent = transform.parent.transform;
            myParent.SetSiblingIndex(myParent.parent.childCount - 3);
            
            Vector2 thisStackableButtonPosition = (Vector2)args["position"];
            Vector2 drawerPosition = (Vector2)args["container"];

            // The offset is (drawer − own parent) + (target slot − own start); e.g. drawer
            // (300,0), parent (0,0), slot (0,40) and start (0,80) give (300,−40).
            Vector2 repositionClose = drawerPosition - myParentPosition + thisStackableButtonPosition - startPosition;
            Vector2 itemEndPosition = itemStartPosition + repositionClose;
            StartCoroutine(Transfer(itemStartPosition, itemEndPosition));
        } 
    }

    private IEnumerator Shiver() {
        // Each step lasts shiverTime/shiverSteps, e.g. 0.3 s over 6 steps gives 0.05 s, and x is
        // offset by shiverDx scaled by the curve.
        float timePerStep = shiverTime / shiverSteps;
        Vector2 pos = item.anchoredPosition;
        for (int step = 1; step <= shiverSteps; step++) {
            float part = shiverCurve.Evaluate((float)step / (float)shiverSteps);
            item.anchoredPosition = new Vector2(pos.x + shiverDx * part, pos.y);
            yield return new WaitForSeconds(timePerStep);
        }
        transferInProgress = false;
        // A refused transfer unblocks input with no action.
        EventManager.TriggerEventOneArg("unblock input", null);
    }

    private IEnumerator Transfer(Vector2 source, Vector2 dest) {
        float timePerStep = transferTime / transferSteps;
        for (int step = 1; step <= transferSteps; step++) {
            float part = transferCurve.Evaluate((float)step / (float)transferSteps);
            item.anchoredPosition = Vector2.LerpUnclamped(source, dest, part);
            yield return new WaitForSeconds(timePerStep);
        }
        // After the slide, the action is handed on with "unblock input" and the item returns to
        // its start position.
        EventManager.TriggerEventOneArg("unblock input", action);
        transferInProgress = false;
        item.anchoredPosition = source;
    }
}
