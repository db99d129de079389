/// <summary>
/// Input action ids that the targeting screen reads.
/// </summary>
public enum ActionLink {
	MOVE_HORIZONTAL = RewiredConsts.Action.Move_Horizontal,
	MOVE_VERTICAL = RewiredConsts.Action.Move_Vertical,
	MOVE_N = RewiredConsts.Action.ExitAiming,
	MOVE_S = RewiredConsts.Action.NextTarget,
	MOVE_W = RewiredConsts.Action.PreviousTarget,
	MOVE_E = RewiredConsts.Action.ConfirmTarget,
	CONFIRM = RewiredConsts.Action.UISubmit
}
