// Stand-in for Rewired.ActionElementMap: one binding of an action to an element (a key) of a controller map.
using UnityEngine;

namespace Rewired;

public sealed class ActionElementMap
{
    public ControllerMap controllerMap { get; internal set; }
    public int actionId { get; internal set; }
    public KeyCode keyCode { get; internal set; }
    public string elementIdentifierName { get; internal set; }
    public int elementIdentifierId { get; internal set; }
    public Pole axisContribution { get; internal set; }
    public AxisRange axisRange { get; internal set; }
}
