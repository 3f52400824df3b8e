// Stands in for UnityEngine.EventSystems pointer handlers and event data, and the UnityEngine.PlayerLoop namespace.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData { }

    /// <summary>
    /// Built with no arguments here, unlike Unity, whose constructor takes the EventSystem.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
    }
}

namespace UnityEngine.PlayerLoop
{
    internal static class PlayerLoopNamespace { }
}
