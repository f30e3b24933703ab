/*
 * A selector button in a sort row. A click raises OnPressAction with its Value and moves the row's
 * cursor onto the button. Hovering raises the background alpha to full; leaving returns it to full
 * if the button is selected, otherwise to half. SetParentSortRow must be called before the first
 * click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConstructionSelectorButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private const float FadeSpeed = 0.05f;

    private RectTransform _rectTransform;

    public Image Sprite;
    public Image BackgroundImage;
    /// <summary>
    /// Compared with Equals against the row's current value when the row is shown.
    /// </summary>
    public object Value;
    public ConstructionSelectorAction OnPressAction;
    private float _targetAlpha;
    private bool _isSelected;
    private IConstructionSortRow _sortRow;
    private bool _isOver;

    public void Awake()
    {
        _targetAlpha = 0.5f;
        _rectTransform = GetComponent<RectTransform>();
        // Created in Awake, so listeners must be added after Awake runs.
        OnPressAction = new ConstructionSelectorAction();
    }

    public void SetParentSortRow(IConstructionSortRow parent)
    {
        _sortRow = parent;
    }

    public void SetSprite(Sprite sprite)
    {
        Sprite.sprite = sprite;
    }

    public void SetSelected(bool selected)
    {
        _isSelected = selected;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnPressAction.Invoke(Value);
        _sortRow.SetHighlightPosition(_rectTransform);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        DebugHelper.Dump(string.Format("Construction Menu: {0}", Value), DebugLoggingLevel.High);
        _targetAlpha = 1f;
        if (!_isOver)
        {
            _isOver = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isOver = false;
        // SetSelected only takes effect on the next pointer exit; it does not change the alpha by
        // itself.
        _targetAlpha = _isSelected ? 1f : 0.5f;
    }

    public void Update()
    {
        // Scale is reset because instantiating and reparenting under a grid can change the local
        // scale.
        if (_rectTransform.localScale != Vector3.one)
        {
            _rectTransform.localScale = Vector3.one;
        }

        // Steps 0.05 per frame, not per second, so fade time depends on frame rate: going from 0.5
        // to 1 takes 10 frames.
        BackgroundImage.color = BackgroundImage.color.WithAlpha(Mathf.MoveTowards(BackgroundImage.color.a, _targetAlpha, FadeSpeed));
    }
}
