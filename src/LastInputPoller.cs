using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Rewired;

/// <summary>
/// It attaches to the eventsystem. The collevtion of objects
/// codes in how the user navigates the currently active menu,
/// as a single "top level" menu object encompasses the navigation of
/// a series of submenus associated with it.
/// </summary>
public class LastInputPoller : MonoBehaviour
{
    /// <summary>
    /// This is a collection of objects that may need to be selected
    /// when a menu gets activated. Tipically used when the pause menu
    /// appears.
    /// </summary>
    public GameObject[] selectedByDefault;

    /// <summary>
    /// Manual triggering will be here so that the view may scroll to objects
    /// outside the menu view, and the pointer will swich without intervention
    /// 
    /// </summary>
    public ScrollViewExtension scrollViewExtension;

    /// <summary>
    /// This will be the overlay object that actives either by mouse actions
    /// or rewired controller commands.
    /// </summary>
    public GameObject currentlySelectedObject;

    public bool inGame;
    /// <summary>
    /// This is the object that was last selected before one switches between controller ans mouse.
    /// </summary>
    public GameObject lastSelectedGameObject;

    /// <summary>
    /// This is a text/string object that may be used for debugging the
    /// navigation pointer selection and where it goes.
    /// </summary>
    public Text debugText;

    // Must access "Last active controller" through REWIRED class
    private Controller lastActiveController;

    private List<GameObject> selectedStack;

    void OnEnable()
    {
        EventManager.StartListeningNoArgs("reset focus", Reset);
        EventManager.StartListeningNoArgs("pop last focused", Pop);
        EventManager.StartListeningNoArgs("clear focused", ClearFocused);
    }

    void OnDisable()
    {
        EventManager.StopListeningNoArgs("reset focus", Reset);
        EventManager.StopListeningNoArgs("pop last focused", Pop);
        EventManager.StopListeningNoArgs("clear focused", ClearFocused);
    }

    void Start()
    {
        // Push(GameObject) may already have made the stack before Start runs.
        if (selectedStack == null)
        {
            selectedStack = new List<GameObject>();
        }
    }


    public void Update()
    {
        // Nothing is done until some device has been used.
        lastActiveController = ReInput.controllers.GetLastActiveController();
        if (lastActiveController == null)
        {
            return;
        }

        //Determine the object at the cursor location or whwere the arrows point to
        currentlySelectedObject = EventSystem.current.currentSelectedGameObject;

        if (debugText != null)
        {
            if (currentlySelectedObject == null)
            {
                debugText.text = "ctrl: " + lastActiveController + " selected obj: nothing";
            }
            else
            {
                debugText.text = "ctrl: " + lastActiveController + " selected obj: " + currentlySelectedObject.name;
            }
        }

        //use selectable indicator
        if ((lastActiveController.type == ControllerType.Keyboard && Application.platform != RuntimePlatform.Android) || lastActiveController.type == ControllerType.Joystick)
        {
            if (currentlySelectedObject == null)
            {
                if (lastSelectedGameObject == null)
                {
                    // The first active default is chosen. Array order sets priority.
                    foreach(GameObject selectable in selectedByDefault)
                    {
                        if (selectable.activeSelf)
                        {
                            EventSystem.current.SetSelectedGameObject(selectable);
                            break;
                        }
                    }
                }
                else
                {
                    // Restore focus when panels are switched without button interaction
                    EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);
                }
            }
            //Checks to see that we're not just going back to a previously selected item
            else if (lastSelectedGameObject != currentlySelectedObject)
            {
                //Remember the last element for reactive selection when activating input
                //when the app has not in focus.
                lastSelectedGameObject = currentlySelectedObject;

                if (scrollViewExtension != null)
                {
                    scrollViewExtension.ScrollToItem(lastSelectedGameObject);
                }
            }
        }
        // My mouse as a pointer selectable indicator
        // Key focus indicator loses visibility when the last input device is
        // the mouse and the cursor deliberately moves over an object.
        else if (currentlySelectedObject != null)
        {
            //Remember the last element for reactive selection when activating input
            //when the app has not in focus.
            lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            // The selection is remembered before it is cleared, so that switching back to keys
            // restores it.
            EventSystem.current.SetSelectedGameObject(null);
            currentlySelectedObject = null;
        }
        
    }

    public void Reset()
    {
        ClearStack();
        lastSelectedGameObject = null;
    }

    /// <summary>
    /// Subtle but necessary difference from "Reset"
    /// </summary>
    public void ClearFocused()
    {
        lastSelectedGameObject = null;
        EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);
    }

    public void Push()
    {
        // Nothing is pushed when nothing is selected, yet the selection is still cleared.
        if (lastSelectedGameObject != null)
        {
            selectedStack.Add(lastSelectedGameObject);
            lastSelectedGameObject = null;
        }
        EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);
    }

    public void Push(GameObject selectedGameObject)

    {
        if (selectedStack == null)
        {
            selectedStack = new List<GameObject>();
        }
        selectedStack.Add(selectedGameObject);
    }

    public void ClearStack()
    {
        if(selectedStack != null)
        {
            selectedStack.Clear();
        }
    }

    public void Pop()
    {
        // Popping an empty stack clears focus and does not throw.
        if (selectedStack.Count > 0)
        {
            int num = selectedStack.Count - 1;
            lastSelectedGameObject = selectedStack[num];
            selectedStack.RemoveAt(num);
        }
        else
        {
            lastSelectedGameObject = null;
        }
        EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);
    }

    public void SetDefaultSelectable(GameObject defaultSelectable)
    {
        // Only slot 0 is replaced. Other defaults in the array stay.
        if (selectedByDefault.Length == 0)
        {
            selectedByDefault = new GameObject[1];
        }
        selectedByDefault[0] = defaultSelectable;
    }
}
