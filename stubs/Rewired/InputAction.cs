// Stand-in for Rewired.InputAction: an action of the game's RewiredConsts.Action.
namespace Rewired;

public sealed class InputAction
{
    internal InputAction(int id, string name) {
        this.id = id;
        this.name = name;
    }

    public int id { get; }
    public string name { get; }
}
