// Stand-in for UnityEngine.EventSystems.BaseEventData: the data passed to the UI event handlers.
namespace UnityEngine.EventSystems;

public class BaseEventData
{
    public BaseEventData(EventSystem eventSystem) { }
}
