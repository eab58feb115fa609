// Stand-in for the engine's UI controls (UnityEngine.UI): a button calls its onClick listeners
// when clicked, a toggle flips isOn and reports the change; sprite states are only held.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }

        public Sprite pressedSprite { get; set; }

        public Sprite disabledSprite { get; set; }
    }

    // Takes the press itself, so a click is not lost to a press handler further up the hierarchy.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;

        public SpriteState spriteState { get; set; }

        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return clicked; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) clicked.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool on = true;
        private ToggleEvent changed = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return changed; } }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                changed.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) isOn = !isOn;
        }
    }
}
