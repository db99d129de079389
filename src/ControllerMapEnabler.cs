/// <summary>
/// Controller map categories that a script turns on and off as one set.
/// </summary>
public class ControllerMapEnabler {

	public enum RuleSet {
		Targeting = RewiredConsts.Category.Aiming
	}
}
