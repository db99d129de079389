using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the current input state, and for each state the Rewired action ids it lets through.
/// </summary>
public class InputRuler : MonoBehaviour {

	public static InputRuler instance;
    /// <summary>
    /// The main user interface is usable.
    /// </summary>
	public const int STATE_DEFAULT = 0;
    /// <summary>
    /// The log button is has been activated.
    /// </summary>
	// https://docs.unity3d.com/Manual/nestedscrollviews-handling-scroll-events.html
	public const int STATE_LOG = 1;
    /// <summary>
    /// The player is currently in an inventory menu, including equipment and dress-up.
    /// </summary>
    public const int STATE_INVENTORY = 2;
    /// <summary>
    /// The talisman mini-game is open.
    /// </summary>
    public const int STATE_AIMING = 3;
    /// <summary>
    /// Inputs are blocked until the player releases the cancel button (***examine** only effect).
    /// </summary>
    public const int STATE_CANCELLING = 4;
    /// <summary>
    /// Currently in an inventory that does not allow most inputs; mainly functions as an aesthetic pop-up.
    /// </summary>
    public const int STATE_BLOCKED = 5;
    /// <summary>
    /// Currently in a state that allows the player to partially control a menu. The player cannot affect the background game.
    /// </summary>
    public const int STATE_MENUS = 6;

    /// <summary>
    /// Keys are the input rulers above, values are the actions allowed in those states.
    /// </summary>
    Dictionary<int, List<int>> allowedActions;

	public int state;

    /// <summary>
    /// Populate the RULER object for input.
    /// </summary>
	void Awake()
	{
        // The keys match the STATE_ constants. An empty list, as in the blocked state, denies
        // every action.
        allowedActions = new Dictionary<int, List<int>>
        {
            {
                0, new List<int> {
                    29,
                    18,
                    17,
                    22,
                    2,
                    19,
                    11,
                    12,
                    13,
                    14,
                    15,
                    8,
                    9,
                    10,
                    31,
                    32
                }
            },
            {
                1, new List<int> {
                    29,
                    2
                }
            },
            {
                2, new List<int> {
                    22,
                    2,
                    8,
                    9, 
                    19
                }
            },
            {
                3, new List<int> { 2 }
            },
            {
                4, new List<int> { 3, 7, 19 }
            },
            {5, new List<int>()},
            {
                6, new List<int> {
                    17
                }
            }
        };

        // Only the first instance becomes the global one. Every instance still builds its own
        // table.
        if (instance == null)
        {
            instance = this;
        }

        state = STATE_DEFAULT;
	}

    /// <summary>
    /// Checks whether the action is allowed in the current state.
    /// </summary>
    public bool IsActionAllowed(int actionId)
    {
        // A state with no key here throws KeyNotFoundException, so any new state needs an entry.
        return allowedActions[state].Contains(actionId);
    }
}
