// Stand-in for UnityEngine.UI.Outline: an outline effect (a Shadow on every side).
namespace UnityEngine.UI;

public class Outline : Shadow
{
}
