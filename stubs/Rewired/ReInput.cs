// Stand-in for Rewired.ReInput: the players, the controllers (the keyboard and the mouse) and the game's actions.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired;

public static class ReInput
{
    internal static readonly Keyboard keyboard = new Keyboard();
    static readonly Dictionary<int, Player> players_ = new Dictionary<int, Player>();

    // A reset of the engine starts the players afresh, with every map enabled.
    static ReInput() {
        EngineHost.OnReset += () => players_.Clear();
    }

    public static PlayerHelper players { get; } = new PlayerHelper();
    public static ControllerHelper controllers { get; } = new ControllerHelper();
    public static MappingHelper mapping { get; } = new MappingHelper();

    public sealed class PlayerHelper
    {
        internal PlayerHelper() { }

        public Player GetPlayer(int playerId) {
            if (!players_.TryGetValue(playerId, out Player player)) players_[playerId] = player = new Player(playerId);
            return player;
        }
    }

    public sealed class ControllerHelper
    {
        internal ControllerHelper() { }

        public Controller GetLastActiveController() => InputDevice.lastActive;
    }

    public sealed class MappingHelper
    {
        internal MappingHelper() { }

        public InputAction GetAction(int actionId) => ActionCatalog.actions.TryGetValue(actionId, out InputAction action) ? action : null;
    }
}
