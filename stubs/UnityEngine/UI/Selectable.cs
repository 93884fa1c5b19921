// Stands in for Unity's UI controls (Selectable, Navigation, Button, Toggle, Slider, InputField): values and events as
// in Unity; the host clicks a button with Button.HostClick and sets a toggle with Toggle.HostSet, each selecting the control
// first as a tap does through the EventSystem. No other input is routed to them.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour
    {
        private bool _interactable = true;

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        public bool interactable
        {
            get => _interactable;
            set
            {
                _interactable = value;
                // As in Unity, a control that stops being interactable loses the selection.
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        public virtual bool IsInteractable() => _interactable;

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Host API (not Unity's): a tap selects an active, interactable control; false when it takes no tap.</summary>
        protected bool HostTap()
        {
            if (!IsActive() || !IsInteractable()) return false;
            Select();
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>Host API (not Unity's): a click on the button; as in Unity, only an active, interactable button answers,
        /// and the tap selects it before the click.</summary>
        public static void HostClick(Button button)
        {
            if (button.HostTap()) button.onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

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

        /// <summary>Host API (not Unity's): a tap that leaves the toggle on or off; as a button, only an active,
        /// interactable toggle answers, and the tap selects it first.</summary>
        public static void HostSet(Toggle toggle, bool on)
        {
            if (toggle.HostTap()) toggle.isOn = on;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private float _value, _max = 1f;
        private bool _wholeNumbers;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float maxValue { get => _max; set { _max = value; Set(_value); } }
        public bool wholeNumbers { get => _wholeNumbers; set { _wholeNumbers = value; Set(_value); } }
        public float value { get => _value; set => Set(value); }

        private void Set(float v)
        {
            v = Mathf.Clamp(v, 0f, _max);
            if (_wholeNumbers) v = Mathf.Round(v);
            if (v == _value) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        private string _text = "";

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text { get => _text; set => _text = value ?? ""; }
    }
}
