// Stand-in for Unity's UnityEngine.EventSystems: the pointer handler interfaces and the event data passed to them.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class BaseEventData
	{
	}

	// No event system here: whoever points (the start program, a test) makes one with new PointerEventData().
	public class PointerEventData : BaseEventData
	{
	}
}
