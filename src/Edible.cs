/*
 * Usable item whose action is a ConsumeAction rather than a use, carrying nutrition and a comment
 * text localized from commentKey on each text update.
 */
using UnityEngine;

public class Edible : Usable
{
    public int nutrition;
    public string comment;
    public string commentKey;

    protected override IAction GetAction()
    {
        return new ConsumeAction(this);
    }

    public override void UpdateText()
    {
        base.UpdateText();
        comment = LocalizationManager.instance.GetLocalizedValue(commentKey);
    }
}
