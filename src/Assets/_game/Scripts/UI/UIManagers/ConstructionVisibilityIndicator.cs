/*
 * Keeps a screen-space marker over a world target. The marker eases toward the target and is
 * clamped inside a Margin border. When clamped, a pointer child rotates toward the off-screen
 * direction; it is hidden otherwise. The marker starts inactive; SetEnabled toggles it and
 * SetTarget moves the goal.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstructionVisibilityIndicator : Singleton<ConstructionVisibilityIndicator>
{
    private Camera _mainCamera;
    private RectTransform _rectTransform;
    public RectTransform Pointer;
    public float Margin = 32;
    private Vector3 _actualPosition;
    private Vector3 _targetPosition;
    private Vector3 _pointer;

    public override void Awake()
    {
        base.Awake();
        _mainCamera = Camera.main;
        _rectTransform = GetComponent<RectTransform>();
        gameObject.SetActive(false);
    }
    public void Update()
    {
        // Eases at 3000 world units per second.
        _actualPosition = Vector3.MoveTowards(_actualPosition, _targetPosition, Time.deltaTime * 3000);
        Vector3 position = _mainCamera.WorldToScreenPoint(_actualPosition);
        position = new Vector3(position.x, position.y, Mathf.Clamp(position.z, -10, 10));

        int width = Screen.width;
        int height = Screen.height;

        // The left edge tests x < 0 while the other edges test against Margin, so an x between 0
        // and Margin is not clamped.
        if (position.x < 0)
        {
            _pointer.x = -1f;
            position.x = Margin;
        }
        else if (position.x > width - Margin)
        {
            _pointer.x = 1f;
            position.x = width - Margin;
        }
        else
        {
            _pointer.x = 0f;
        }

        if (position.y < Margin)
        {
            _pointer.y = -1f;
            position.y = Margin;
        }
        else if (position.y > height - Margin)
        {
            _pointer.y = 1f;
            position.y = height - Margin;
        }
        else
        {
            _pointer.y = 0;
        }


        _rectTransform.position = position;

        if(_pointer != Vector3.zero) {
            Pointer.gameObject.SetActive(true);
            // The pointer's up axis faces the clamp direction; (1, 1) points up and to the right
            // at 45 degrees.
            Pointer.localRotation = Quaternion.LookRotation(Vector3.forward, _pointer);
        } else {
            Pointer.gameObject.SetActive(false);
        }
        DebugHelper.DrawCube(_actualPosition, Vector3.one * 0.125f, Quaternion.identity, Color.red);
    }

    public void SetTarget(Vector3 target)
    {
        _targetPosition = target;
    }

    public void SetEnabled(bool isEnabled)
    {
        gameObject.SetActive(isEnabled);
    }
}
