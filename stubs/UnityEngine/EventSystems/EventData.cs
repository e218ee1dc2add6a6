// Stand-in for the engine's UnityEngine.EventSystems event data: BaseEventData, PointerEventData and AxisEventData hold what a host or test fills in.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { m_EventSystem?.SetSelectedGameObject(value, this); }
        }
    }

    /// <summary>
    /// Unity's PointerEventData also carries raycast results, the press and enter cameras and more;
    /// only the members below exist in this stub.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public InputButton button { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }
}
