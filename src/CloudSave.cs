/*
 * Switches a cloud-save panel between its enable and disable groups depending on whether
 * Persistence.cloud_save is None, and labels the account type when it is set. DisableCloud clears
 * the setting, redraws through SetUp and calls PlayfabHelper.Logout if a login is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloudSave : MonoBehaviour
{
    public GameObject enableGroup;
    public GameObject disableGroup;
    public Text accountLabel;

    void Start()
    {
        SetUp();
    }

    // Called when this panel is revealed
    public void SetUp()
    {
        if (Persistence.cloud_save == Account.Type.None) // Not yet enabled cloud save
        {
            enableGroup.SetActive(true);
            disableGroup.SetActive(false);
        }
        else // Already using cloud save.
        {
            enableGroup.SetActive(false);
            disableGroup.SetActive(true);
            // TypeToString returns an empty string only for None, which this branch never passes.
            accountLabel.text = Account.TypeToString(Persistence.cloud_save);
        }
    }

    public void EnableCloud(Account account)
    {
    }

    public void DisableCloud()
    {
        Persistence.cloud_save = Account.Type.None;
        // Re-running SetUp now that cloud_save is None brings the enable group back.
        SetUp();
        if (Persistence.isLoggedIn)
        {
            PlayfabHelper.Logout();
        }
    }
}
