/// <summary>
/// Outcome of one Perform call: whether the action is done, whether it succeeded, and an
/// alternative action that the game performs in its place.
/// </summary>
public class ActionResult {
	public static readonly ActionResult SUCCESS = new ActionResult(true, true);
	public static readonly ActionResult FAILURE = new ActionResult(true, false);
	public static readonly ActionResult NOT_DONE = new ActionResult(false, false);

	public readonly bool done;
	public readonly bool succeeded;
	public readonly IAction alternative;

	public ActionResult (bool done, bool succeeded) {
		this.done = done;
		this.succeeded = succeeded;
	}

	public ActionResult (IAction alternative) {
		this.alternative = alternative;
	}
}
