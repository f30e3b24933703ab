/*
 * Keeps a UI marker positioned over a world point. Each frame it projects the point through the
 * main camera and fades the marker according to distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleMarker : MonoBehaviour
{
    protected Vector3 CurrentPosition;
    private Camera _mainCamera;
    private RectTransform _rectTransform;
    private CanvasGroup _canvasGroup;
    private Image _image;
    private bool _isInit;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // Awake and SetData both call Init, and the flag makes setup run only once.
        if (_isInit)
        {
            return;
        }

        _isInit = true;

        _mainCamera = Camera.main;
        _rectTransform = GetComponent<RectTransform>();
        _canvasGroup = GetComponent<CanvasGroup>();
        _image = GetComponent<Image>();
        _image.enabled = false;
        _image.enabled = true;
    }

    public void SetData(Vector3 position)
    {
        Init();

        CurrentPosition = position;
    }

    protected virtual void Update()
    {
        var distance = Mathf.Round(Vector3.Distance(_mainCamera.transform.position, CurrentPosition));
        // Alpha grows with rounded distance and is capped at 20. For example, 5 units gives 0.25
        // and 20 or more gives 1, so nearby markers fade out.
        var alpha = Mathf.Clamp(distance, 0, 20) / 20f;

        var objectScreenPoint = _mainCamera.WorldToScreenPoint(CurrentPosition);

        // Depth is clamped to between -10 and 10. A point more than 1 unit behind the camera (z
        // below -1) gets alpha 0.
        objectScreenPoint = new Vector3(objectScreenPoint.x, objectScreenPoint.y, Mathf.Clamp(objectScreenPoint.z, -10, 10));

        _rectTransform.position = objectScreenPoint;
        _canvasGroup.alpha = ((objectScreenPoint.z < -1) ? 0 : 1) * alpha;
    }
}
