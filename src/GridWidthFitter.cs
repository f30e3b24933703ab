/*
 * Adds a LayoutElement and, after each frame's updates, sets its minimum width to the whole grid
 * cells that fit across the parent plus spacing. For a 500-wide parent, 100-wide cells and spacing
 * 10, that is 5 cells, so 500 + 10*7 = 570. Awake needs a parent and a GridLayoutGroup on this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridWidthFitter : MonoBehaviour
{
	private LayoutElement _layout;
	private GridLayoutGroup _gridLayoutGroup;
	private RectTransform _parentTransform;

	private void Awake()
	{
		_layout = gameObject.AddComponent<LayoutElement>();
		_gridLayoutGroup = GetComponent<GridLayoutGroup>();

		_parentTransform = transform.parent.GetComponent<RectTransform>();
	}

	private void LateUpdate()
	{
		float cellWidth = _gridLayoutGroup.cellSize.x;

		float parentWidth = _parentTransform.rect.width;

		int count = Mathf.FloorToInt(parentWidth/cellWidth);

		_layout.minWidth = (count * cellWidth)  + (_gridLayoutGroup.spacing.x * (count + 2));
	}
}
