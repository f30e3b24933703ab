/*
 * Shows the sprite of a row's current choice and fades its CanvasGroup alpha toward a target of 1
 * (Show) or 0 (Hide).
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstructionSelectedDisplay : HurtMonoBehavior
{
    public Image Sprite;
    private float _targetAlpha;
    private CanvasGroup _canvasGroup;

    public void Awake()
    {
        _targetAlpha = 1;
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SetSprite(Sprite sprite)
    {
        Sprite.sprite = sprite;
    }

    public void Update()
    {
        // At 50 per second a full fade takes about 0.02 s.
        _canvasGroup.alpha = Mathf.MoveTowards(_canvasGroup.alpha, _targetAlpha, Time.deltaTime * 50f);
    }

    public void Hide()
    {
        _targetAlpha = 0f;
    }

    public void Show()
    {
        _targetAlpha = 1;
    }
}
