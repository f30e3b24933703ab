/*
 * While the toggle is on, its check graphic follows the alpha of the CanvasGroup found above it;
 * while off, the graphic is fully transparent.
 */
using UnityEngine;

public class CustomToggle : UnityEngine.UI.Toggle
{
    CanvasGroup _canvasGroup;

    protected override void OnEnable()
    {
        base.OnEnable();
        _canvasGroup = transform.GetComponentInAncestors<CanvasGroup>();
    }

    void Update()
    {

        if (_canvasGroup)
        {
            graphic.canvasRenderer.SetAlpha(_canvasGroup.alpha * (isOn == true ? 1 : 0));
        }

    }

}
