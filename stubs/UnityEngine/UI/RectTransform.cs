// Stand-in for UnityEngine.RectTransform (Unity engine, absent here): a UI rectangle placed by anchors, pivot and size relative to its parent rectangle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { Change(() => _anchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { Change(() => _anchorMax = value); }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { Change(() => _sizeDelta = value); }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { Change(() => _pivot = value); }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                Vector2 reference = AnchorReference();
                return new Vector2(local.x - reference.x, local.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize();
                float width = _sizeDelta.x + (_anchorMax.x - _anchorMin.x) * parentSize.x;
                float height = _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * parentSize.y;
                return new Rect(-_pivot.x * width, -_pivot.y * height, width, height);
            }
        }

        public Vector2 offsetMin
        {
            get
            {
                Vector2 position = anchoredPosition;
                return new Vector2(position.x - _sizeDelta.x * _pivot.x, position.y - _sizeDelta.y * _pivot.y);
            }
            set
            {
                Vector2 current = offsetMin;
                Vector2 offset = new Vector2(value.x - current.x, value.y - current.y);
                Vector2 position = anchoredPosition;
                sizeDelta = new Vector2(_sizeDelta.x - offset.x, _sizeDelta.y - offset.y);
                anchoredPosition = new Vector2(position.x + offset.x * (1f - _pivot.x), position.y + offset.y * (1f - _pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                Vector2 position = anchoredPosition;
                return new Vector2(position.x + _sizeDelta.x * (1f - _pivot.x), position.y + _sizeDelta.y * (1f - _pivot.y));
            }
            set
            {
                Vector2 current = offsetMax;
                Vector2 offset = new Vector2(value.x - current.x, value.y - current.y);
                Vector2 position = anchoredPosition;
                sizeDelta = new Vector2(_sizeDelta.x + offset.x, _sizeDelta.y + offset.y);
                anchoredPosition = new Vector2(position.x + offset.x * _pivot.x, position.y + offset.y * _pivot.y);
            }
        }

        /// <summary>
        /// A parent that is not a RectTransform counts as size zero here, so a root rectangle's
        /// size is only its sizeDelta; Unity instead sizes a screen-space root canvas to the
        /// screen.
        /// </summary>
        private Vector2 ParentSize()
        {
            var parentRect = parent as RectTransform;
            return parentRect == null ? Vector2.zero : parentRect.rect.size;
        }

        private Vector2 AnchorReference()
        {
            var parentRect = parent as RectTransform;
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            Rect r = parentRect.rect;
            return new Vector2(r.xMin + r.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                r.yMin + r.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
        }

        // Anchored positions (own and children's) stay as they are when the rectangle changes, as in Unity.
        private void Change(Action apply)
        {
            Vector2 own = anchoredPosition;
            var children = new List<KeyValuePair<RectTransform, Vector2>>();
            for (int i = 0; i < childCount; i++)
            {
                if (GetChild(i) is RectTransform child)
                {
                    children.Add(new KeyValuePair<RectTransform, Vector2>(child, child.anchoredPosition));
                }
            }
            apply();
            anchoredPosition = own;
            foreach (var pair in children)
            {
                pair.Key.anchoredPosition = pair.Value;
            }
        }
    }
}
