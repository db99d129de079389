/// <summary>
/// Does nothing and always succeeds, costing zero and keeping the duration it is given.
/// </summary>
public class EmptyAction : GarravexAction
{
    public EmptyAction(float duration)
    {
        this.duration = duration;
    }

    public override int Cost()
    {
        return 0;
    }

    public override ActionResult OnPerform()
    {
        return ActionResult.SUCCESS;
    }
}
