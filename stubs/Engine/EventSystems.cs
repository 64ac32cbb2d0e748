// Stand-in for the game engine's UI event system (not the real engine library): pointer event
// data and the handler interfaces. EngineHost.Tap and EngineHost.Drag dispatch the events.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the engine's UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>The scene's event system; the last one enabled is current.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>Pixels a pointer must move before a press becomes a drag.</summary>
        public int pixelDragThreshold = 10;

        internal override void OnEngineEnable()
        {
            current = this;
        }

        internal override void OnEngineDisable()
        {
            if (current == this) current = null;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>One pointer gesture: where it was pressed, where it is and how far it moved last.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; }
        public GameObject pointerPress { get; set; }
        public bool dragging { get; set; }
        public int clickCount { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
