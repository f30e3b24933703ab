/*
 * Singleton tooltip box that fades its CanvasGroup toward a target alpha each frame and shows a
 * localized term placed beside a slot. SetData places it and sets the term, and Show only raises
 * the target so that Update fades it in. Hide drops alpha to zero at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemSlotTooltipDisplay : Singleton<ItemSlotTooltipDisplay>
{
    private Text _text;
    private LocalizedTerm _currentTerm;
    private CanvasGroup _canvasGroup;
    private float _targetAlpha;
    private RectTransform _rectTransform;

    public override void Awake()
    {
        base.Awake();
        _canvasGroup = GetComponent<CanvasGroup>();
        _text = GetComponentInChildren<Text>();
        _currentTerm = new LocalizedTerm();
        _rectTransform = GetComponent<RectTransform>();
        Hide();
    }

    public void SetData(RectTransform otherTransform, string data)
    {
        _currentTerm.Term = data;

        // Both offsets use the slot's width. For example, a slot at (400, 300) that is 64 wide
        // places this box at (336, 364).
        _rectTransform.position = new Vector3(
            otherTransform.position.x - otherTransform.sizeDelta.x,
            otherTransform.position.y + otherTransform.sizeDelta.x);
        _rectTransform.sizeDelta = new Vector2(otherTransform.sizeDelta.x, _rectTransform.sizeDelta.y);
    }

    public void Show()
    {
        _targetAlpha = 1f;
    }

    public void Hide()
    {
        _targetAlpha = 0f;
        _canvasGroup.alpha = 0;
    }

    private void Update()
    {
        // Moves at most 0.25 alpha per frame, so a fade-in from zero takes four frames.
        _canvasGroup.alpha = Mathf.MoveTowards(_canvasGroup.alpha, _targetAlpha, 0.25f);
        if (!_currentTerm.Valid)
            _currentTerm.Recalculate();
        _text.text = _currentTerm.String;
    }

    private void OnEnable()
    {
        Hide();
    }

    private void OnDisable()
    {
        Hide();
    }
}
