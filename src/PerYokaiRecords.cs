/*
 * Builds a row of yokai icon buttons and shows the downloaded all-time records of whichever yokai
 * is chosen. Start fills the buttons from YokaiIndex.yokai in order, so buttonImages and
 * buttonAnimators share indices with that array. Clicking or selecting a button calls ShowInfo
 * with its index, which highlights it, clears the records pane and runs one download coroutine at
 * a time. The coroutine turns the reply, line by line, into Record prefabs under recordsRoot,
 * while emptyMessage shows loading or empty text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.Text;

public class PerYokaiRecords : MonoBehaviour
{
    public GameObject listItem;
    public Text yokaiName;
    public int entriesPerRaw, margin;
    public Color inactiveColour, activeColour;
    public Material lockedMaterial;
    public Color lockedColor;
    public string lockedText;
    public Transform recordsRoot;
    public GameObject recordPrefab;
    public Text emptyMessage;
    public GameObject scrollbar;
    public LastInputPoller lastInputPoller;
    public GameObject globalRanking;

    private List<Image> buttonImages;
    private List<Animator> buttonAnimators;

    /// <summary>
    /// currentIndex is -1 after Start, so the first ShowInfo for any index runs, and repeated calls
    /// for the index already shown return early.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// The index ShowInfo() uses without an argument: the first entry that was played before, is
    /// playable and is unlocked, or 0 when none matches.
    /// </summary>
    private int showIndex;
    /// <summary>
    /// Holds the running download so a newer selection can stop it before starting its own.
    /// </summary>
    private Coroutine recordsCoroutine;

	void Start ()
    {
        int yokaiCount = YokaiIndex.yokai.Length;
        buttonImages = new List<Image>();
        buttonAnimators = new List<Animator>();
        showIndex = 0;

        YokaiEntry yokaiEntry;

        for (int i = 0; i < yokaiCount; i++)
        {
            yokaiEntry= YokaiIndex.yokai[i];
            if (yokaiEntry.playedPreviously && yokaiEntry.playable && yokaiEntry.state == YokaiEntry.State.Unlocked)
            {
                showIndex = i;
                break;
            }
        }

        int childIndex = 0;

        for (int i = 0; i < yokaiCount; i++)
        {
            yokaiEntry = YokaiIndex.yokai[i];

            GameObject newObj;
            // Playable entries other than the random one reuse this object's children in order, so
            // there must be at least as many children as such entries; every other entry gets a
            // hidden listItem instance so indices still match YokaiIndex.yokai.
            if (yokaiEntry.playable && i != YokaiIndex.RANDOM_YOKAI_ID)
            {
                newObj = transform.GetChild(childIndex++).gameObject;
            }
            else
            {
                newObj = Instantiate(listItem, Vector3.zero, Quaternion.identity);
                newObj.SetActive(false);
            }

            Image img = newObj.GetComponent<Image>();
            img.sprite = yokaiEntry.icon;
            buttonImages.Add(img);

            // Copying i gives each listener its own value; a for-loop variable captured directly
            // is shared, so every button would call ShowInfo(yokaiCount).
            int index = i;
            newObj.GetComponent<Button>().onClick.AddListener(() => ShowInfo(index)); 

            // The Select trigger shows records when navigation selects a button, not only on
            // click; each button object must carry an EventTrigger, Button, Image and Animator.
            EventTrigger eventTrigger = newObj.GetComponent<EventTrigger>();
            EventTrigger.Entry eventTriggerEntry = new EventTrigger.Entry();
            eventTriggerEntry.eventID = EventTriggerType.Select;
            eventTriggerEntry.callback.AddListener((eventData) => ShowInfo(index));
            eventTrigger.triggers.Add(eventTriggerEntry);
            
            Animator animator = newObj.GetComponent<Animator>();
            animator.runtimeAnimatorController = yokaiEntry.controller;
            buttonAnimators.Add(animator);

            // Locked entries keep a stopped animator plus the locked material and tint.
            if (yokaiEntry.state == YokaiEntry.State.Locked)
            {
                animator.enabled = false;
                img.material = lockedMaterial;
                img.color = lockedColor;
            } 
            else if (showIndex < 0 && yokaiEntry.state == YokaiEntry.State.Unlocked)
            {
                showIndex = i;
            }
        }

        yokaiName.text = lockedText;

        RemoveChildren(recordsRoot);

        emptyMessage.gameObject.SetActive(true);
        if (showIndex == -1)
        {
            emptyMessage.text = LocalizationManager.instance.GetLocalizedValue("nothing_here_label");
        }
        else
        {
            emptyMessage.text = LocalizationManager.instance.GetLocalizedValue("loading_label");
        }

        currentIndex = -1;
    }

    public void ShowInfo()
    {
        ShowInfo(showIndex);
    }

    /// <summary>
    /// Moves UI selection to the records scrollbar only while it is active, which is after a
    /// download has returned; lastInputPoller.Push is called before the switch.
    /// </summary>
    public void ChangeFocus()
    {
        if (scrollbar.activeSelf)
        {
            lastInputPoller.Push();
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(scrollbar);
            scrollbar.GetComponent<BackKey>().SetInFocus(true);
        }
    }

    void ShowInfo(int index)
    {
        if (index == currentIndex)
            return;

        currentIndex = index;

        // Stopping the previous download first keeps a slow reply for an earlier yokai from
        // filling the pane after a newer one was chosen.
        if (recordsCoroutine != null)
        {
            StopCoroutine(recordsCoroutine);
            recordsCoroutine = null;
        }

        // The scrollbar stays hidden until the new download returns, whether it succeeds or fails.
        scrollbar.SetActive(false);
        RemoveChildren(recordsRoot);

        emptyMessage.gameObject.SetActive(true);

        // Loops over buttonImages but reads YokaiIndex.yokai[i], relying on both being built in
        // the same order in Start.
        for (int i = 0; i < buttonImages.Count; i++)
        {
            YokaiEntry yokaiEntry = YokaiIndex.yokai[i];

            // Only the chosen button gets its animator enabled; an unlocked one also gets
            // activeColour and a download, while a locked one shows lockedText and the empty label
            // without a request.
            if (i == index)
            {
                if (yokaiEntry.state == YokaiEntry.State.Unlocked)
                {
                    buttonAnimators[i].enabled = true;
                    buttonImages[i].color = activeColour;

                    yokaiName.text = RussianHorror.GetCase(yokaiEntry.yokaiName);
                    emptyMessage.text = LocalizationManager.instance.GetLocalizedValue("loading_label");

                    // GET RECORDS FOR HER
                    GetRecords(yokaiEntry.yokaiIndex);
                }
                else if (yokaiEntry.state == YokaiEntry.State.Locked)
                {
                    buttonAnimators[i].enabled = true;
                    yokaiName.text = lockedText;
                    emptyMessage.text = LocalizationManager.instance.GetLocalizedValue("nothing_here_label");
                }
            }
            else
            {
                // Other buttons stop animating and unlocked ones return to inactiveColour; the
                // sprite is restored to the icon because a disabled animator leaves whatever frame
                // it last set.
                buttonAnimators[i].enabled = false;

                if (yokaiEntry.state == YokaiEntry.State.Unlocked)
                {
                    buttonImages[i].color = inactiveColour;
                }

                buttonImages[i].sprite = yokaiEntry.icon;
            }
        }
    }

    void GetRecords(int yid)
    {
        recordsCoroutine = StartCoroutine(GetRecordsCoroutine(yid));
    }

    IEnumerator GetRecordsCoroutine(int yid)
    {
        // The query asks for all-time records by yid, the entry's own yokaiIndex rather than its
        // button position.
        string finalUri = "https://records.example/app/content/AD01230000/records.php?type=all_time&yid=" + yid;

        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get(finalUri);
        // Send suspends the coroutine until the request completes or fails.
        yield return www.Send();

        scrollbar.SetActive(true);

        // Network and HTTP errors only log and show the empty label; the old rows were already
        // removed by ShowInfo.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            emptyMessage.text = LocalizationManager.instance.GetLocalizedValue("nothing_here_label");
        }
        else
        {
            // Reset position
            recordsRoot.localPosition = Vector3.zero;

            string data = Encoding.UTF8.GetString(www.downloadHandler.data);
            // The body is read as lines of comma-separated fields, of which only tokens[1] (name)
            // and tokens[2] (score) are used, so each line needs at least three fields; parsing
            // stops at the first empty line, such as the one after a trailing newline.
            string[] entries = data.Split('\n');

            int recordIndex = 1;
            string localScore = LocalizationManager.instance.GetLocalizedValue("points_label");

            foreach (string e in entries)
            {
                if (e.Equals(string.Empty))
                    break;

                string[] tokens = e.Split(',');

                GameObject newRecord = Instantiate(recordPrefab, Vector3.zero, Quaternion.identity);
                Record recordEntry = newRecord.GetComponent<Record>();
                recordEntry.transform.SetParent(recordsRoot, false);
                // Ranks count from 1 in reply order, so the server's ordering decides the numbers.
                recordEntry.number.text = "" + recordIndex++;
                // In the name field each '|' is shown as 'ō'.
                recordEntry.yokai.text = tokens[1].Replace("|","ō");
                // For Russian the score must parse as an integer, since the points label goes
                // through RussianHorror.GetPlural with that count; other languages append the
                // label unchanged.
                if (Persistence.language == LocalizationManager.RUSSIAN)
                {
                    int count = System.Convert.ToInt32(tokens[2]);
                    recordEntry.score.text = tokens[2] + " " + RussianHorror.GetPlural(count, localScore);
                }
                else
                    recordEntry.score.text = tokens[2] + " " + localScore;
            }

            // Splitting an empty body still yields one empty string, so the message stays with the
            // empty label; a reply like "1,name,120\n" hides it.
            if (entries.Length > 0 && !entries[0].Equals(string.Empty))
            {
                emptyMessage.gameObject.SetActive(false);
            }
            else
            {
                emptyMessage.text = LocalizationManager.instance.GetLocalizedValue("nothing_here_label");
            }
        }
    }

    void RemoveChildren(Transform paneTransform)
    {
        if (paneTransform.childCount > 0)
        {
            for (int i = paneTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(paneTransform.GetChild(i).gameObject);
            }
            // Destroy only takes effect at the end of the frame, so DetachChildren empties the
            // transform at once and rows added right after are the only children.
            paneTransform.DetachChildren();
        }
    }
}
