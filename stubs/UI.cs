// Plain stand-in for Unity's UI packages (UnityEngine.Events, UnityEngine.UI,
// UnityEngine.EventSystems, TextMeshPro), not their code: only the members that the game, the
// example and the tests call, written from those calls. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _calls = new();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveListener(UnityAction call) => _calls.Remove(call);
        public void Invoke() => _calls.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _calls = new();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);
        public void Invoke(T0 arg0) => _calls.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's Button is a pointer click handler that invokes onClick when clicked while
    /// interactable. This stub has neither behaviour, so only code that calls onClick.Invoke
    /// itself, as Host.Click does, presses it.
    /// </summary>
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new();
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Slider : MonoBehaviour
    {
        private float _value;
        public float minValue;
        public float maxValue = 1;
        public UnityEvent<float> onValueChanged { get; } = new();

        /// <summary>Clamped to the range; a changed value invokes onValueChanged.</summary>
        public float value
        {
            get => _value;
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == _value)
                    return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        private void Awake() => current = this;

        /// <summary>
        /// Unity's event system also sends deselect and select events to the old and new selection;
        /// this stub only records the object.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class TMP_InputField : MonoBehaviour
    {
        private string _text = "";
        public UnityEvent<string> onValueChanged { get; } = new();
        public UnityEvent<string> onSubmit { get; } = new();

        public string text
        {
            get => _text;
            set
            {
                if (value == _text)
                    return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>The field takes keys while it is the event system's selection.</summary>
        public bool isFocused => EventSystem.current?.currentSelectedGameObject == gameObject;

        public void ActivateInputField() => EventSystem.current.SetSelectedGameObject(gameObject);
    }
}
