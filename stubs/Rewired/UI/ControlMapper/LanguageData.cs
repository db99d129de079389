// Stand-in for Rewired.UI.ControlMapper.LanguageData: the texts of the bindings screen in one language.
namespace Rewired.UI.ControlMapper;

public class LanguageData : UnityEngine.ScriptableObject
{
}
