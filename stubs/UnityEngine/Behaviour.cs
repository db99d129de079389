// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine;

public class Behaviour : Component
{
    internal bool isEnabled = true;
    internal bool awoken, onEnableCalled, started;

    public bool enabled {
        get => isEnabled;
        set {
            if (value == isEnabled) return;
            isEnabled = value;
            Engine.Refresh(transform, false);
        }
    }
    public bool isActiveAndEnabled => isEnabled && owner.activeInHierarchy;
}
