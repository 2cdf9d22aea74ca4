// Stand-in for UnityEngine.EventSystems: the event system, pointer event data and the drag handler interfaces.
using System;

namespace UnityEngine.EventSystems {

public interface IEventSystemHandler { }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

public class EventSystem : MonoBehaviour {
	public static EventSystem current { get; set; }

	void OnEnable() { current = this; }
	void OnDisable() { if (current == this) current = null; }
}

public class BaseEventData {
	/// <summary>
	/// The event system is dropped here; Unity keeps it in the event data.
	/// </summary>
	public BaseEventData(EventSystem eventSystem) { }
}

public class PointerEventData : BaseEventData {
	public Vector2 position { get; set; }
	public Vector2 delta { get; set; }
	public Vector2 pressPosition { get; set; }

	public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
}

}
