// Stand-in for UnityEngine.AddComponentMenu.
using System;

namespace UnityEngine;

public sealed class AddComponentMenu : Attribute
{
    /// <summary>
    /// Both arguments are ignored in this stub, unlike Unity, which lists the script in its Add
    /// Component menu.
    /// </summary>
    public AddComponentMenu(string menuName, int order) { }
}
