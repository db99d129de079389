// Stand-in for the Rewired.Demos namespace: Tutorial imports it and uses nothing, so it only has to exist.
namespace Rewired.Demos;

internal static class NoDemos { }
