// Stand-in for Rewired.Keyboard: the keyboard, the stand-in's only input device.
namespace Rewired;

public sealed class Keyboard : Controller
{
    public override ControllerType type => ControllerType.Keyboard;
}
