/*
 * Relays animation events from a child sprite to the parent Actor. SetTrigger starts an animation
 * and records it, so PerformSavedAction forwards to the actor once per trigger.
 */
using UnityEngine;

public class Puppet : MonoBehaviour
{
    protected Actor puppeteer;
    public SpriteRenderer spriteRenderer;
    public Animator animator;

    private bool animationTriggered;

    void Awake()
    {
        this.spriteRenderer = this.GetComponent<SpriteRenderer>();
        this.animator = this.GetComponent<Animator>();
        // The owning Actor is found by searching up the hierarchy from this object.
        this.puppeteer = this.GetComponentInParent<Actor>();
    }

    public void PerformSavedAction()
    {
        // A call without a pending trigger is ignored, and the flag is cleared before forwarding
        // so a trigger is forwarded only once.
        if (this.animationTriggered)
        {
            this.animationTriggered = false;
            this.puppeteer.PerformSavedAction();
        }
    }

    public void SetTrigger(string trigger)
    {
        this.animationTriggered = true;
        this.animator.SetTrigger(trigger);
    }

    public void OnAttackedAnimation()
    {
        this.puppeteer.OnAttackedAnimation();
    }

    public void InvokeSfx(AudioClip sfx)
    {
        EventManager.TriggerEventOneArg("play sfx", sfx);
    }
}
