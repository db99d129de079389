// Stand-in for Rewired.Dev.ActionIdFieldInfoAttribute: marks an action id constant with its category and friendly name.
using System;

namespace Rewired.Dev;

[AttributeUsage(AttributeTargets.Field)]
public sealed class ActionIdFieldInfoAttribute : Attribute
{
    public string categoryName;
    public string friendlyName;
}
