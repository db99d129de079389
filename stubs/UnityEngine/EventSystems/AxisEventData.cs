// Stand-in for UnityEngine.EventSystems.AxisEventData: a navigation (move) event.
namespace UnityEngine.EventSystems;

public class AxisEventData : BaseEventData
{
    public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }

    public MoveDirection moveDir { get; set; }
}
