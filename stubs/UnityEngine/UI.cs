// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and the event system
// (UnityEngine.EventSystems). Nothing is drawn; the state is kept for the scripts and the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>A copy whose listeners are rebound to mapped targets, as Instantiate does.</summary>
        internal UnityEventBase CloneWith(Func<object, object> mapTarget)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in listeners)
            {
                var target = mapTarget(d.Target);
                copy.listeners.Add(target == d.Target || d.Target == null ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> l in listeners.ToList()) l(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>Nothing is ever under the pointer: the host's taps land on the game, not on UI.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Canvas : Behaviour { }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        Image _image;

        public Image image { get => _image ? _image : GetComponent<Image>(); set => _image = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn = true;

        /// <summary>Setting a new value fires onValueChanged; setting the same value does not.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 _normalizedPosition = new Vector2(0, 1);

        public Vector2 normalizedPosition
        {
            get => _normalizedPosition;
            // Unlike Unity's ScrollRect, this setter only stores the value and fires
            // onValueChanged at once, even when the value is unchanged, and it moves no content.
            // Unity moves the content and reports a change from its late update, and only when the
            // position actually changed.
            set
            {
                _normalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }

        public float verticalNormalizedPosition
        {
            get => _normalizedPosition.y;
            set => normalizedPosition = new Vector2(_normalizedPosition.x, value);
        }
    }
}
