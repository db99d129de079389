// Stand-in for UnityEngine.EventSystems.EventTriggerType: the events an EventTrigger entry answers.
namespace UnityEngine.EventSystems;

public enum EventTriggerType
{
    PointerEnter = 0,
    PointerExit = 1,
    PointerDown = 2,
    PointerUp = 3,
    PointerClick = 4,
    Select = 9,
    Deselect = 10,
    Submit = 15,
}
