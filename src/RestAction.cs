/// <summary>
/// Action that does nothing but succeed; the static constructor creates one shared default
/// instance.
/// </summary>
public class RestAction : GarravexAction {
	public static RestAction defaultRest;
	
	static RestAction () {
		defaultRest = new RestAction();
	}
	
	public RestAction () {
	}
	
	public RestAction (float duration) {
		this.duration = duration;
	}
	
	public override ActionResult OnPerform () {
		return Succeed();
	}
}
