// Stand-in for UnityEngine.UI.InputField (Unity UI, absent here): text with onValueChanged, and focus with onEndEdit raised when editing ends.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";
        private int _characterLimit;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public bool isFocused { get; private set; }

        public string text
        {
            get { return _text; }
            set
            {
                string next = value ?? "";
                if (_characterLimit > 0 && next.Length > _characterLimit)
                {
                    next = next.Substring(0, _characterLimit);
                }
                if (next == _text)
                {
                    return;
                }
                _text = next;
                onValueChanged.Invoke(next);
            }
        }

        public int characterLimit
        {
            get { return _characterLimit; }
            set { _characterLimit = Math.Max(0, value); text = _text; }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                // Focus comes at once here; Unity's InputField only marks itself for activation
                // and sets isFocused in its next LateUpdate.
                isFocused = true;
            }
        }

        public void DeactivateInputField()
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            onEndEdit.Invoke(_text);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            ActivateInputField();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
