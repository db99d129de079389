/// <summary>
/// Builds a DemonForm action with the turn count for the current ability level, and fills that
/// count into descriptions as {0}.
/// </summary>
public class DemonFormAnimated : AbilityAction
{
    private const string CLIP_NAME = "DemonForm";
    public int[] turns;

    public override void Init(params object[] args)
    {
        action = new DemonForm(turns[ability.level], FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, turns[index]);
    }
}
