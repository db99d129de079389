/// <summary>
/// Using an adjacent door opens or closes it.
/// </summary>
public class UsableDoor : Usable {
	protected override IAction GetAction() {
		return new ToggleDoorState(transform.position);
	}
}
