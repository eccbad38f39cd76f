// Stand-in for Unity's UnityEngine.UI.Selectable, Button, Toggle and InputField (uGUI): controls as data with their events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // As in Unity, a disabled, inactive or non-interactable control ignores the pointer.
        protected bool IsActiveAndInteractable()
        {
            // Ignores CanvasGroup interactable, which Unity also checks.
            return interactable && enabled && gameObject.activeInHierarchy;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActiveAndInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        private bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActiveAndInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class InputField : Selectable
    {
    }
}
