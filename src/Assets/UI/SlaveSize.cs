/*
 * Keeps this RectTransform sized to another object's rect plus padding, checked on the SlowUpdater
 * tick rather than every frame, and writes the size only when it has changed.
 */
using Assets.UI;
using UnityEngine;

namespace Assets.UI
{
	public class SlaveSize : SlowUpdater
	{
		public GameObject Master;
		public Vector2 Padding;
		private RectTransform _masterTransform;
		private Vector2 _lastSize;
		private RectTransform _transform;

		private void Awake()
		{
			_transform = GetComponent<RectTransform>();
			_masterTransform = Master.GetComponent<RectTransform>();
		}

		public override float SlowUpdate(float tickSizes)
		{
			Rect size = _masterTransform.rect;

			// Padding is added before scaling, and the master's x scale multiplies both axes: a
			// 100x40 master with padding (10,6) at scale 2 gives 220x92.
			Vector2 newSize = new Vector2( size.width + Padding.x, size.height + Padding.y ) * _masterTransform.localScale.x;

			if( newSize != _lastSize )
			{
				_transform.sizeDelta = newSize;
				_lastSize = newSize;
			}

			return 20;
		}
	}
}
