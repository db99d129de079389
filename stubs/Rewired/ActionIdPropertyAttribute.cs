// Stand-in for Rewired.ActionIdPropertyAttribute: marks an int field as an action id of the given constants class.
using System;

namespace Rewired;

[AttributeUsage(AttributeTargets.Field)]
public sealed class ActionIdPropertyAttribute : Attribute
{
    public ActionIdPropertyAttribute(Type type) { }
}
