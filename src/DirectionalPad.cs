/*
 * Turns held and tapped movement and rest input into game actions, at most one per frame, and
 * sends each one through the "step game" event. Update reads the Rewired player's axes, which
 * InputNormalizer reduces to a single cardinal direction, and the Rest button. MoveInDirection,
 * LongPress and StopMovement record touch input in fields that Update reads only on frames with no
 * axis input. A direction held past walkModeDelay switches from single steps to a walk action
 * every frame. InterruptListener sets flags that block held input until it is released.
 */
using UnityEngine;
using Rewired;

public class DirectionalPad : MonoBehaviour
{

    public float stepDelay = 0.1f;
    /// <summary>
    /// a. After holding a direction for this long, it converts from stepping to continuous moving.
    /// b. After holding rest for this long, it converts from stepping resting to waiting until I can act.
    /// </summary>
    public float walkModeDelay = 0.5f;
    /// <summary>
    /// These four buttons are pushed along their own axis by DpadSpacingChanged.
    /// </summary>
    public RectTransform buttonUp;
    public RectTransform buttonDown;
    public RectTransform buttonLeft;
    public RectTransform buttonRight;

    /// <summary>
    /// Holds the action chosen during this Update. It is sent and cleared at the end of the frame,
    /// so null means there is nothing to send.
    /// </summary>
    IAction nextAction;
    /// <summary>
    /// Holds the last cardinal direction read from the axes, or zero once they are released. Update
    /// compares it with each frame's input to tell a held direction from a new one.
    /// </summary>
    Vector2 direction;

    /// <summary>
    /// Seconds the current direction has been held in step mode. Reaching walkModeDelay switches to
    /// continuous walking.
    /// </summary>
    float stepModetimePile;
    bool cardinalReleased;
    bool isContinuous;

    /// <summary>
    /// True when Rest has been released since the last rest action, so each tap rests only once.
    /// </summary>
    bool restReleased;

    /// <summary>
    /// Set by LongPress: touch walking repeats every frame until MoveInDirection or StopMovement
    /// clears it.
    /// </summary>
    bool walkingInDirection;
    /// <summary>
    /// Set by a touch tap and consumed by Update after one action.
    /// </summary>
    bool steppingInDirection;
    /// <summary>
    /// True once Rest has been held for walkModeDelay, so rest repeats every frame.
    /// </summary>
    bool resting;

    /// <summary>
    /// Holds the direction of the last touch button. Zero, from "wait" or an unknown name, becomes
    /// a rest.
    /// </summary>
    Vector2 touchInputDirection;
    float restButtonTimer;

    /// <summary>
    /// Each interrupt flag is cleared only when its own input is released: touch by StopMovement,
    /// walking when the axes return to zero, rest when Rest is no longer held.
    /// </summary>
    bool isTouchInterrupted;
    bool isButtonRestInterrupted;
    bool isButtonWalkingInterrupted;

    //private
    Player player;
    InputNormalizer inputNormalizer;

    private void OnEnable()
    {
        // Applies the saved settings before listening, so the layout is correct even if a change
        // event fired while the pad was disabled.
        DpadSizeChanged();
        DpadSpacingChanged();

        EventManager.StartListeningNoArgs("continuous action interrupt", InterruptListener);
        EventManager.StartListeningNoArgs("dpad size change", DpadSizeChanged);
        EventManager.StartListeningNoArgs("dpad spacing change", DpadSpacingChanged);
    }

    private void OnDisable()
    {
        EventManager.StopListeningNoArgs("continuous action interrupt", InterruptListener);
        EventManager.StopListeningNoArgs("dpad size change", DpadSizeChanged);
        EventManager.StopListeningNoArgs("dpad spacing change", DpadSpacingChanged);
    }

    /// <summary>
    /// Stops ongoing continuous input commands, and input that was just pressed now.
    /// </summary>
    public void InterruptListener()
    {
        isTouchInterrupted = true;
        isButtonWalkingInterrupted = true;
        isButtonRestInterrupted = true;
        walkingInDirection = steppingInDirection = false;
    }

    public void DpadSizeChanged()
    {
        // The scale grows by 0.05 per size step from 0.7. For example, dpad_size 6 gives 0.7 + 0.3
        // = 1.0.
        float s = 0.7f + Persistence.dpad_size * 0.05f;
        GetComponent<RectTransform>().localScale = new Vector3(s, s, 1);
    }

    public void DpadSpacingChanged()
    {
        // The offset shrinks as spacing grows. For example, dpad_spacing 5 gives j = 30, so
        // buttonUp sits at y -30 and buttonDown at y +30.
        float j = 35 - Persistence.dpad_spacing;
        buttonUp.anchoredPosition = new Vector2(0, -j);
        buttonDown.anchoredPosition = new Vector2(0, j);
        buttonLeft.anchoredPosition = new Vector2(j, 0);
        buttonRight.anchoredPosition = new Vector2(-j, 0);
    }

    // Use this for initialization
    void Start()
    {
        restReleased = true;
        restButtonTimer = 0;
        player = ReInput.players.GetPlayer(0);

        inputNormalizer = new InputNormalizer();
    }

    // Update is called once per frame
    void Update()
    {
        // In any other input state, rest tracking is reset and no action is produced, so rest
        // starts fresh after a menu closes.
        if (InputRuler.instance.state != InputRuler.STATE_DEFAULT && InputRuler.instance.state != InputRuler.STATE_CANCELLING)
        {
            resting = false;
            restReleased = true;
            restButtonTimer = 0;

            return;
        }

        float dT = Time.deltaTime;

        // Releasing Rest re-arms a single rest step and stops the continuous rest.
        if (player.GetButtonUp(RewiredConsts.Action.Rest))
        {
            resting = false;
            restReleased = true;
            restButtonTimer = 0;
        }
        // A hold keeps adding frame time. Once restButtonTimer reaches walkModeDelay (0.5 by
        // default), resting lets the rest branch below fire every frame.
        if (player.GetButton(RewiredConsts.Action.Rest))
        {
            restButtonTimer += dT;
            if (restButtonTimer >= walkModeDelay)
            {
                resting = true;
            }
        }
        else
        {
            // The rest interrupt lifts only on a frame when the button is not held.
            isButtonRestInterrupted = false;
        }

        Vector2 rawDirection = inputNormalizer.GetAxis2d(player, RewiredConsts.Action.MoveHorizontal, RewiredConsts.Action.MoveVertical);

        // Released axes reset step timing and the walking interrupt and zero the direction, so the
        // next press counts as a new direction and steps at once.
        if(rawDirection == Vector2.zero)
        {
            stepModetimePile = 0;
            cardinalReleased = true;
            isContinuous = false;
            isButtonWalkingInterrupted = false;
            direction = rawDirection;
        }

        if (rawDirection != Vector2.zero)
        {
            Vector2 newDirection = rawDirection;

            //Keep going in the same direction
            if (newDirection.Equals(direction))
            {
                if (isButtonWalkingInterrupted) //If the input has been interrupted, don't do anything
                {
                    return;
                }

                //Do continuous action
                if (isContinuous) 
                {
                    nextAction = new WalkAction(direction);
                }
                //Check if should start acting continuously
                else
                {
                    // For example, with walkModeDelay 0.5 at 60 fps the pile passes 0.5 after
                    // about 30 frames of holding. That frame walks, and every later frame walks
                    // through the isContinuous branch.
                    stepModetimePile += dT;
                    if (stepModetimePile >= walkModeDelay)
                    {
                        stepModetimePile = 0;
                        isContinuous = true;
                        nextAction = new WalkAction(direction);
                    }
                    //First press after releasing the direction
                    else if (cardinalReleased)
                    {
                        cardinalReleased = false;
                        nextAction = new WalkAction(direction);
                    }
                }
            }
            //Start a new direction - time to reset
            else
            {
                // A changed direction leaves continuous mode and steps immediately, so turning
                // always starts with a single step.
                isContinuous = false;
                cardinalReleased = false;
                direction = newDirection;
                stepModetimePile = 0;
                nextAction = new WalkAction(direction);
            }
        }
        else //rawDirection == Vector2.zero
        {
            // Rest is checked only when the axes are zero, so movement takes priority. It is also
            // checked before touch input, so a held Rest overrides the touch pad.
            if ((restReleased || resting) && player.GetButton(RewiredConsts.Action.Rest))
            {
                // Returning here skips touch input and sending for this frame as well.
                if (isButtonRestInterrupted)
                {
                    return;
                }

                restReleased = false;
                nextAction = RestAction.defaultRest;
            }
            //The touch pad is held in a direction
            else if (walkingInDirection)
            {
                if(touchInputDirection == Vector2.zero)
                {
                    nextAction = RestAction.defaultRest;
                }
                else
                {
                    nextAction = new WalkAction(touchInputDirection);
                }
            }
            //The touch pad was tapped once
            else if (steppingInDirection)
            {
                // The tap is consumed here, so it yields exactly one action.
                steppingInDirection = false;
                if (touchInputDirection == Vector2.zero)
                {
                    nextAction = RestAction.defaultRest;
                }
                else
                {
                    nextAction = new WalkAction(touchInputDirection);
                }
            }
        }

        // Every action also hides and locks the cursor the first time it is visible, and announces
        // this with "cursor off".
        if (nextAction != null)
        {
            EventManager.TriggerEventOneArg("step game", nextAction);
            if (Cursor.visible)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                EventManager.TriggerEventNoArgs("cursor off");
            }
            nextAction = null;
        }
    }

    /// <summary>
    /// If a long press was walking, this call only ends the walk and sets the direction. Otherwise
    /// it queues one step for the next Update.
    /// </summary>
    public void MoveInDirection(string dir)
    {
        touchInputDirection = CardinalDirToVector(dir);

        if (walkingInDirection)
        {
            walkingInDirection = false;
        }
        else
        {
            steppingInDirection = true;
        }
    }

    /// <summary>
    /// Switches touch input to continuous walking in the given direction.
    /// </summary>
    /// <param name="dir"></param>
    public void LongPress(string dir)
    {
        // An interrupted touch cannot restart walking until StopMovement clears the flag.
        if (isTouchInterrupted)
        {
            return;
        }

        touchInputDirection = CardinalDirToVector(dir);
        walkingInDirection = true;
        steppingInDirection = false;

    }

    public void StopMovement()
    {
        isTouchInterrupted = false;
        steppingInDirection = walkingInDirection = false;
    }

    /// <summary>
    /// Converts String names into cartesian coordinates.
    /// </summary>
    Vector2 CardinalDirToVector(string dir)
    {
        Vector2 vec = Vector2.zero;

        // Any unrecognised name falls through to zero, which Update treats like "wait" and turns
        // into a rest.
        switch (dir)
        {
            case "n": vec = new Vector2(0, 1); break;
            case "e": vec = new Vector2(1, 0); break;
            case "s": vec = new Vector2(0, -1); break;
            case "w": vec = new Vector2(-1, 0); break;
            case "wait": vec = Vector2.zero; break;
        }

        return vec;
    }
}
