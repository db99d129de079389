/// <summary>
/// A usable item whose action toggles the Beartrap component on the same object.
/// </summary>
public class UsableBeartrap : Usable {
    protected override IAction GetAction() {
        return new ToggleTrap(GetComponent<Beartrap>());
    }
}
