/// <summary>
/// Animated action with no setup: sets blocking time to its duration, runs OnDelayedPerform, then
/// succeeds.
/// </summary>
public class PseudoAnimatedAction : AnimatedAction {
	
	public PseudoAnimatedAction () {
	}
	
	public override void Init (params object[] args) {
	}
	
	public override ActionResult Perform (System.Collections.Generic.List<IAction> actions, GameResult gameResult) {
		gameResult.blockingTime = this.duration;
		OnDelayedPerform();
		return this.action.Succeed();
	}
}
