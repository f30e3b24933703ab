/*
 * Eases a RectTransform's sizeDelta toward a target size each frame. Awake takes the current size
 * as the target, so nothing moves at start. The instant setter also snaps the size to the new
 * target.
 */
using UnityEngine;

public class UILerp : MonoBehaviour
{
    public float Speed = 15f;

    private RectTransform _rectTransform;
    private Vector2 _targetSizeDelta;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _targetSizeDelta = _rectTransform.sizeDelta;
    }

    public void SetTargetSizeDelta(Vector2 sizeDelta)
    {
        _targetSizeDelta = sizeDelta;
    }

    public void SetTargetSizeDeltaInstant(Vector2 sizeDelta)
    {
        _targetSizeDelta = sizeDelta;
        _rectTransform.sizeDelta = sizeDelta;
    }

    private void Update()
    {
        // Each frame covers the fraction Speed*deltaTime of the remaining gap, for example 15 ×
        // 0.016 ≈ 0.24. When that fraction reaches 1, Lerp clamps it and the size lands exactly on
        // the target.
        _rectTransform.sizeDelta = Vector2.Lerp(_rectTransform.sizeDelta, _targetSizeDelta, Time.deltaTime * Speed);
    }
}
