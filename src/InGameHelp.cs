/*
 * Swaps the help panel between its table of contents and a single topic. ShowTopic hides the
 * contents, activates the topic and the scrollbar, and moves the back button role from the help
 * button to the topic button. HideTopic undoes each of these steps and resets the content position
 * to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InGameHelp : MonoBehaviour
{
	public GameObject tableOfContents;
    public Button helpBackButton;
	public Button topicBackButton;
    public RectTransform content;
    public GameObject scrollbar;
	public GameObject activeTopic;

    public void ShowTopic(GameObject topic)
	{
        scrollbar.SetActive(true);
		// Giving the scrollbar selection lets navigation input act on the topic at once.
		EventSystem.current.SetSelectedGameObject(scrollbar);

        activeTopic = topic;
		tableOfContents.gameObject.SetActive(false);
		activeTopic.SetActive(true);

		helpBackButton.gameObject.SetActive(false);
		topicBackButton.gameObject.SetActive(true);
		topicBackButton.GetComponent<BackKey>().SetInFocus(true);
	}

    public void HideTopic()
	{
        scrollbar.SetActive(false);
		content.localPosition = Vector2.zero;

        // activeTopic must already be set, by ShowTopic or in the inspector, or this line throws.
        activeTopic.SetActive(false);
		tableOfContents.gameObject.SetActive(true);

		helpBackButton.gameObject.SetActive(true);
		topicBackButton.GetComponent<BackKey>().SetInFocus(false);
		topicBackButton.gameObject.SetActive(false);

		// Clears selection so focus does not stay on the scrollbar that was just hidden.
		EventSystem.current.SetSelectedGameObject(null);
	}
}
