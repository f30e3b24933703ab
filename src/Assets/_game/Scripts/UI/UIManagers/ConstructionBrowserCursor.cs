/*
 * Eases a UI cursor toward the selected transform each frame, 32 pixels to its right with x
 * floored at 16. It tints toward white when the selection is valid and pulses between white and
 * red when it is not. SetTargetTransform must be called before the first Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConstructionBrowserCursor : MonoBehaviour
{
    protected const float MoveSpeed = 100;
    private Transform _targetSelectedTransform;
    private RectTransform _rectTransform;
    private Image _image;
    private bool _isValid;

    public void Awake()
    {
        _image = GetComponent<Image>();
        _rectTransform = GetComponent<RectTransform>();
    }

    public void SetTargetTransform(Transform t)
    {
        _targetSelectedTransform = t;
    }

    public void Update()
    {
        Vector3 targetPosition = _targetSelectedTransform.position;
        // x is floored at 16 before the 32-pixel offset is added, so a target at x = 0 places the
        // cursor at 48.
        targetPosition = new Vector3(Math.Max(targetPosition.x, 16), targetPosition.y, targetPosition.z) + new Vector3(32, 0);
        // The factor reaches 1 for any frame longer than 0.01 s, so at typical frame rates the
        // cursor lands on the target immediately.
        _rectTransform.position = Vector3.Lerp(_rectTransform.position, targetPosition, Mathf.Clamp01(MoveSpeed * Time.deltaTime));
        if (_isValid)
        {
            if (targetPosition.x > 16)
            {
                _image.color = Color.Lerp(_image.color, Color.white, 0.5f);
            }
            else
            {
                _image.color = Color.Lerp(_image.color, new Color(1, 1, 1, (0.5f)), 0.5f);
            }
        }
        else
        {
            // Color.Lerp clamps its t. Because Sin ranges from -1 to 1, the colour holds white for
            // half of each cycle (about 0.63 s long) and swings to red in the other half.
            _image.color = Color.Lerp(Color.white, Color.red, Mathf.Sin(Time.time * 10));
        }
    }

    public void SetValid(bool isValid)
    {
        _isValid = isValid;
    }
}
