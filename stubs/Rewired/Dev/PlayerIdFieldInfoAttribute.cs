// Stand-in for Rewired.Dev.PlayerIdFieldInfoAttribute: marks a player id constant with its friendly name.
using System;

namespace Rewired.Dev;

[AttributeUsage(AttributeTargets.Field)]
public sealed class PlayerIdFieldInfoAttribute : Attribute
{
    public string friendlyName;
}
