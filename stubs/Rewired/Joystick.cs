// Stand-in for Rewired.Joystick: a game pad (none is ever connected here).
using System;

namespace Rewired;

public sealed class Joystick : Controller
{
    public override ControllerType type => ControllerType.Joystick;
    public Guid hardwareTypeGuid { get; }
}
