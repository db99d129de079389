// Stand-in for Rewired.Controller: an input device.
namespace Rewired;

public abstract class Controller
{
    public abstract ControllerType type { get; }
}
