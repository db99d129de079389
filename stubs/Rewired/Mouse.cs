// Stand-in for Rewired.Mouse: the pointer, a controller of its own; the start's `click` uses it.
namespace Rewired;

public sealed class Mouse : Controller
{
    public override ControllerType type => ControllerType.Mouse;
}
