/*
 * Downloads the daily, weekly and all-time score tables from a web endpoint and builds one row per
 * record under the matching pane. GetRecords starts three independent coroutines, each clearing
 * its pane and showing a loading message, then either an empty message or the parsed rows.
 * Responses are newline-separated records of comma-separated fields: yokai index, name, score.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Text;

public class GlobalRanking : MonoBehaviour {
    public Text dailyTabEmpty;
    public Text weeklyTabEmpty;
    public Text allTimeTabEmpty;

    public GameObject recordPrefab;

    public ToggleButton dailyToggle;

	public Transform dailyRecordsRoot;
	public Transform weeklyRecordsRoot;
	public Transform allTimeRecordsRoot;

	public const string GET_RECORDS_URI = "https://scores.example/app/content/AD01230000/records.php";
	public const string DAILY_SCORES_PARAM = "?type=daily";
	public const string WEEKLY_SCORES_PARAM = "?type=weekly";
	public const string ALL_TIME_SCORES_PARAM = "?type=all_time";
    public const string DEBUG_PARAM = "&dbg=1";

	public const string ADD_RECORD_URI = "https://scores.example/app/content/AD01230000/add_record.php";

	public const char RECORD_SEPARATOR = '\n';
	public const char FIELD_SEPARATOR = ',';

    void Start () {
        dailyToggle.SetUpToggled ();

        PlatformInit ();
    }

    void PlatformInit () {
    }

    /// <summary>
    /// The three requests run concurrently and may finish in any order; each touches only its own
    /// pane and empty-message text.
    /// </summary>
    public void GetRecords () {
        StartCoroutine (GetRecords (DAILY_SCORES_PARAM, dailyRecordsRoot, dailyTabEmpty));
        StartCoroutine (GetRecords (WEEKLY_SCORES_PARAM, weeklyRecordsRoot, weeklyTabEmpty));
        StartCoroutine (GetRecords (ALL_TIME_SCORES_PARAM, allTimeRecordsRoot, allTimeTabEmpty));
    }

    IEnumerator GetRecords (string uri, Transform contentRoot, Text emptyMessage) {
        RemoveChildren (contentRoot);
        emptyMessage.gameObject.SetActive (true);
        emptyMessage.text = LocalizationManager.instance.GetLocalizedValue ("loading_label");

        string finalUri = GET_RECORDS_URI + uri;

        // start a request and wait for the response
        UnityWebRequest www = UnityWebRequest.Get (finalUri);
        yield return www.Send ();

		// Network errors and HTTP error statuses are both caught here; neither body is
		// parsed as records.
		if (www.isNetworkError || www.isHttpError) {
            Debug.Log (www.error);
            emptyMessage.text = LocalizationManager.instance.GetLocalizedValue ("nothing_here_label");

		} else {
            string stringData = Encoding.UTF8.GetString (www.downloadHandler.data);
            // Parsing stops at the first empty record, so "5,abc,120\n" yields one row numbered 1
            // and the trailing empty string ends the loop.
            string[] records = stringData.Split (RECORD_SEPARATOR);
            int position = 1;

            string pointsLabel = LocalizationManager.instance.GetLocalizedValue ("points_label");

            foreach (string record in records) {
                if (record.Equals(string.Empty)) {
                    break;
                }

                string[] fields = record.Split (FIELD_SEPARATOR);

                Record ranking = Instantiate (recordPrefab, Vector3.zero, Quaternion.identity).GetComponent<Record> ();
                ranking.transform.SetParent (contentRoot, false);

                ranking.number.text = "" + position++;

                // fields[0] indexes YokaiIndex.yokai for the icon, fields[1] is the name with each
                // | shown as ō, and fields[2] is the score text.
                YokaiEntry yokai = YokaiIndex.yokai [int.Parse (fields[0])];
                ranking.icon.sprite = yokai.icon;

                ranking.yokai.text = fields[1].Replace("|", "ō");
                // Russian picks the plural form of the points label from the parsed score; other
                // languages append the label unchanged.
                if (Persistence.language == LocalizationManager.RUSSIAN) {
                    int count = Convert.ToInt32(fields[2]);
                    ranking.score.text = fields[2] + " " + RussianHorror.GetPlural(count, pointsLabel);
                } else {
                    ranking.score.text = fields[2] + " " + pointsLabel;
                }

            }

            // The empty message is hidden only when the first record has text; an empty body
            // leaves "nothing here" shown.
            if (records.Length > 0 && !records [0].Equals (string.Empty)) {
                emptyMessage.gameObject.SetActive (false);

            } else {
                emptyMessage.text = LocalizationManager.instance.GetLocalizedValue ("nothing_here_label");
            }
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so DetachChildren empties the pane at once and
    /// rows added in the same frame are not counted with the ones being removed.
    /// </summary>
    void RemoveChildren (Transform paneTransform) {
        if (paneTransform.childCount > 0) {
            for (int i = paneTransform.childCount - 1; i >= 0; i--) {
                Destroy (paneTransform.GetChild (i).gameObject);
            }
            paneTransform.DetachChildren ();
        }
    }
}
