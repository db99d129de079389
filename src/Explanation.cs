/*
 * Fills an explanation popup from "explain thing" payloads (icon, title, description and an
 * optional three-element int[] "cost") and sizes its frame to the description text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Explanation : MonoBehaviour
{
    public RectTransform background;
    public RectTransform frame;
    public RectTransform scrollview;
    public Image icon;
    public Text title;
    public CostPanel costPanel;
    public Text description;

    private void OnEnable()
    {
        EventManager.StartListening("explain thing", ExplainThing);
    }

    private void OnDisable()
    {
        EventManager.StopListening("explain thing", ExplainThing);
    }

    void Start()
    {
        var disablerHat = GetComponent<DisablerHat>();
        disablerHat.PutOn(false);
    }

    private void ExplainThing(Dictionary<string, object> dict) {
        icon.sprite = (Sprite)dict["icon"];
        title.text = (string)dict["title"];
        string tempDesc = (string)dict["description"];
        // Without a "cost" entry, all three costs show as zero.
        int[] cost = new int[3];
        object tempCost;
        if (dict.TryGetValue("cost", out tempCost)) {
            cost = (int[])tempCost;
        }
        costPanel.SetCosts(cost[0], cost[1], cost[2]);

        description.text = tempDesc;
        // The text gets its full preferred height, so it can scroll, while the visible area is
        // capped at 130. For example, a preferred height of 200 gives a scroll view of 140 and a
        // background of 180. A preferred height of 80 gives 90 and 130.
        float descPrefHgt = LayoutUtility.GetPreferredHeight(description.rectTransform);
        float descFinalHgt = Mathf.Min(130f, descPrefHgt);
        description.rectTransform.sizeDelta = new Vector2(description.rectTransform.sizeDelta.x, descPrefHgt);

        background.sizeDelta = new Vector2(background.sizeDelta.x, descFinalHgt + 50f);
        scrollview.sizeDelta = new Vector2(scrollview.sizeDelta.x, descFinalHgt + 10f);
    }
}
