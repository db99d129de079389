// Stand-in for Rewired.Player: reads the stand-in InputDevice through the player's enabled map categories.
using System.Collections.Generic;

namespace Rewired;

public sealed class Player
{
    internal Player(int id) {
        this.id = id;
        controllers = new ControllerHelper();
        UserDataStore.Load(this);
    }

    public int id { get; }
    public ControllerHelper controllers { get; }

    public bool GetButtonDown(int actionId) => Reaches(actionId) && InputDevice.Value(actionId, 0) != 0f;
    /// <summary>
    /// GetButton reads the same one-frame press as GetButtonDown, so it is true only on the pressed
    /// frame, unlike Rewired, where it stays true while the button is held.
    /// </summary>
    public bool GetButton(int actionId) => Reaches(actionId) && InputDevice.Value(actionId, 0) != 0f;
    public bool GetButtonUp(int actionId) => Reaches(actionId) && InputDevice.Value(actionId, 1) != 0f;
    public float GetAxis(int actionId) => Reaches(actionId) ? InputDevice.Value(actionId, 0) : 0f;
    public float GetAxisPrev(int actionId) => Reaches(actionId) ? InputDevice.Value(actionId, 1) : 0f;

    /// An action reaches the game when an enabled map holds it, or when no map holds it at all.
    bool Reaches(int actionId) {
        bool held = false;
        foreach (ControllerMap map in controllers.maps.all) {
            if (!map.actions.Contains(actionId)) continue;
            if (map.enabled) return true;
            held = true;
        }
        return !held;
    }

    public sealed class ControllerHelper
    {
        internal ControllerHelper() { }

        public MapHelper maps { get; } = new MapHelper();
        /// <summary>
        /// No joystick is ever reported in this stub, unlike Rewired, which counts the connected
        /// ones.
        /// </summary>
        public int joystickCount => 0;
        public IList<Joystick> Joysticks { get; } = new Joystick[0];
        public Keyboard Keyboard => ReInput.keyboard;

        public sealed class MapHelper
        {
            // One keyboard map per map category of the game, all enabled at the start.
            internal readonly List<ControllerMap> all = new List<ControllerMap>();

            internal MapHelper() {
                foreach (var c in ActionCatalog.categories) all.Add(new ControllerMap(c.Key, c.Value));
            }

            public void SetMapsEnabled(bool state, int categoryId) {
                foreach (ControllerMap map in all)
                    if (map.categoryId == categoryId) map.enabled = state;
            }

            public IEnumerable<ControllerMap> GetAllMapsInCategory(int categoryId) =>
                all.FindAll(m => m.categoryId == categoryId);

            public IEnumerable<ActionElementMap> ButtonMapsWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps) {
                var found = new List<ActionElementMap>();
                foreach (ControllerMap map in all)
                    if (map.controllerType == controllerType && (map.enabled || !skipDisabledMaps))
                        found.AddRange(map.buttonMaps.FindAll(m => m.actionId == actionId));
                return found;
            }

            public IEnumerable<ActionElementMap> ElementMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps) =>
                ButtonMapsWithAction(controller.type, actionId, skipDisabledMaps);
        }
    }
}
