/// <summary>
/// Using the stairs one stands on takes them.
/// </summary>
public class UsableStairs : Usable {
	protected override IAction GetAction() {
		return new TransferAction(GetComponent<Stairs>().direction);
	}
}
