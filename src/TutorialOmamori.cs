/*
 * Equipment that, once equipped, starts a coroutine which raises "ui conceal", waits half a second
 * and then raises "finish tutorial"; unequipping does nothing.
 */
using System.Collections;
using UnityEngine;

public class TutorialOmamori : Equippable
{
    protected override void OnEquipped(Actor actor)
    {
        StartCoroutine(TransitionToCharacterSelect());
    }

    protected override void OnUnEquipped(Actor actor)
    {

    }

    private IEnumerator TransitionToCharacterSelect()
    {
        EventManager.TriggerEventNoArgs("ui conceal");
        yield return new WaitForSeconds(0.5f);
        EventManager.TriggerEventNoArgs("finish tutorial");
    }
}
