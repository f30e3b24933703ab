// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine, absent here): the current selection; no pointer input.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private GameObject _selected;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject
        {
            get { return _selected; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == _selected)
            {
                return;
            }
            var data = new BaseEventData(this);
            GameObject previous = _selected;
            _selected = selected;
            if (previous != null)
            {
                foreach (Component c in previous.GetComponents<Component>())
                {
                    if (c is IDeselectHandler handler)
                    {
                        handler.OnDeselect(data);
                    }
                }
            }
            if (selected != null)
            {
                foreach (Component c in selected.GetComponents<Component>())
                {
                    if (c is ISelectHandler handler)
                    {
                        handler.OnSelect(data);
                    }
                }
            }
        }

        /// <summary>
        /// Always false here, unlike Unity, which checks the pointer against raycast hits.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
