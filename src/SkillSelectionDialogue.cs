/*
 * Listens for "ability selection" and takes the ActionPool carried by the event. It draws ability
 * indices from AbilityIndex.RandomIndices and fills one child toggle of abilityBox per index with
 * that ability's sprite, with the first toggle selected by default. Each toggle's listener calls
 * SelectAbility only when the toggle turns on from off, which prevStates tracks. SelectAbility
 * stores the index and shows the ability's name and description, and UnlockAbility later raises
 * "ability unlocked" with that stored index. The DisablerHat is toggled once setup is done.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SkillSelectionDialogue : MonoBehaviour
{
    public ToggleGroup abilityBox;
    public Text abilityName;
    public Text abilityDescription;

    private ActionPool actionPool;
    /// <summary>
    /// Ability index, not toggle position, of the ability last shown; UnlockAbility sends this
    /// value.
    /// </summary>
    private int selectedAbilityIndex;
    /// <summary>
    /// For each toggle, whether it was on after its last change; this filters repeated on
    /// notifications so SelectAbility runs once per real switch.
    /// </summary>
    private bool[] prevStates;
    private Toggle[] toggles;


    void OnEnable()
    {
        EventManager.StartListeningOneArg("ability selection", SelectAbilities);
    }
    void OnDisable()
    {
        EventManager.StopListeningOneArg("ability selection", SelectAbilities);
    }

    void SelectAbilities(object actionPoolObject)
    {
        actionPool = (ActionPool)actionPoolObject;
        int[] chosenIndices = AbilityIndex.RandomIndices(actionPool);

        ToggleGroup grp = abilityBox.GetComponent<ToggleGroup>();
        int defaultToggleIndex = 0;
        prevStates = new bool[chosenIndices.Length];
        toggles = new Toggle[chosenIndices.Length];

        int k = 0;
        for (int i = 0; i < chosenIndices.Length; i++)
        {
            int abilityIndex = chosenIndices[i];
            Ability abilityToDisplay = AbilityIndex.GetAbilityInfo(abilityIndex).animatedAction.GetComponent<Ability>();

            // abilityBox needs at least as many children as chosen indices; children past that
            // count keep whatever active state they had.
            GameObject toggleObject = abilityBox.transform.GetChild(k++).gameObject;
            toggleObject.SetActive(true);
            toggleObject.GetComponent<Image>().sprite = abilityToDisplay.GetComponent<SpriteRenderer>().sprite;
            abilityToDisplay.UpdateText();

            Toggle toggle = toggleObject.GetComponent<Toggle>();
            // Drops the listener added by a previous call, otherwise old closures would fire
            // alongside the new one.
            toggle.onValueChanged.RemoveAllListeners();
            toggles[i] = toggle;

            // Setting isOn here cannot reach this code's handler, because the handler is only
            // attached further down.
            if (i == defaultToggleIndex)
            {
                toggle.isOn = true;
                prevStates[i] = true;
            }
            else
            {
                toggle.isOn = false;
            }

            toggle.group = grp;
            // Copies the loop variable so each closure captures its own toggle position.
            int index = i;
            toggle.onValueChanged.AddListener(
                delegate (bool isOn)
                {
                    if (isOn)
                    {
                        if (!prevStates[index])
                        {
                            prevStates[index] = true;
                            SelectAbility(abilityIndex);
                        }
                    }
                    else
                    {
                        // Clearing the flag when the toggle turns off lets the next turn-on count
                        // as a change.
                        prevStates[index] = false;
                    }
                });
        }
        // The default is shown directly because its listener was not attached when its isOn was
        // set; chosenIndices must therefore be non-empty.
        SelectAbility(chosenIndices[defaultToggleIndex]);
        toggles[defaultToggleIndex].Select();

        GetComponent<DisablerHat>().Toggle();
    }

    public void UnlockAbility()
    {
        EventManager.TriggerEventOneArg("ability unlocked", selectedAbilityIndex);
    }

    void SelectAbility(int index)
    {
        selectedAbilityIndex = index;

        Ability ability = AbilityIndex.GetAbilityInfo(index).animatedAction.GetComponent<Ability>();
        abilityName.text = ability.abilityName;
        // Appends the first levelSpecific entry after a blank line, so that array must have at
        // least one element.
        abilityDescription.text = ability.description + "\n\n" + ability.levelSpecific[0];
    }
}
