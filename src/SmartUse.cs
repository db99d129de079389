using UnityEngine;

/// <summary>
/// This can be used when activating the Open Inventory button.
/// However, another button, like Purchase could use this if its activation
/// matches the action required here.
/// </summary>
public class SmartUse : MonoBehaviour
{
    public ColumnNavigator interactionColumn;
    public ColumnNavigator groundColumn;
    public CollapsibleDrawer groundDrawer;
  
    private void OnEnable()
    {
        EventManager.StartListeningNoArgs("use action", Use);
    }

    private void OnDisable()
    {
        EventManager.StopListeningNoArgs("use action", Use);
    }
    
    /// <summary>
    /// As in the name, performs a "smart use"
    /// </summary>
    void Use ()
    {
        // Does nothing while the ground drawer is collapsed.
        if (groundDrawer.isHidden)
        {
            return;
        }

        int interactionChildren = ActiveChildren(interactionColumn.transform);
        int groundChildren = ActiveChildren(groundColumn.transform);
        bool groundEmpty = groundColumn.GetComponent<CollapsibleDrawer>().isEmpty;

        // With one item, it is used straight away. With more than one, focus moves to that column.
        if(groundEmpty && interactionChildren > 0)
        {
            if(interactionChildren == 1)
            {
                interactionColumn.transform.GetChild(0).GetComponent<LongPress>().onClick.Invoke();
            }
            else
            {
                interactionColumn.ToggleFocus();
            }
        }
        else if(interactionChildren == 0 && !groundEmpty)
        {
            if(groundChildren == 1)
            {
                groundColumn.transform.GetChild(0).GetComponent<LongPress>().onClick.Invoke();
            }
            else
            {
                groundColumn.ToggleFocus();
            }
        }
        else if (interactionChildren > 0 && !groundEmpty)
        {
            groundColumn.ToggleFocus();
        }
    }

    /// <summary>
    /// Counts only children active themselves. A parent's state is not checked.
    /// </summary>
    int ActiveChildren(Transform transform)
    {
        int count = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                count++;
            }
        }
        return count;
    }
}
