// Stand-in for the Facepunch.Steamworks namespace: Game.cs imports it and uses nothing, so it only has to exist.
namespace Facepunch.Steamworks;

internal static class NoClient { }
