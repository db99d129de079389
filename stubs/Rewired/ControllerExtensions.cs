// Stand-in for the Rewired.ControllerExtensions namespace: Powers imports it and uses nothing, so it only has to exist.
namespace Rewired.ControllerExtensions;

internal static class NoExtensions { }
