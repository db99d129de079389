// Stand-in for the UnityEngine.SocialPlatforms.GameCenter namespace: imported by LoginDialogue, nothing used.
namespace UnityEngine.SocialPlatforms.GameCenter;

internal static class NoGameCenter { }
