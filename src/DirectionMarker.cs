using UnityEngine;

public class DirectionMarker : MonoBehaviour
{
    private Camera _mainCamera;

    private RectTransform _rectTransform;
    private CanvasGroup _canvasGroup;

    public Vector3 Direction;

    /// <summary>
    ///     Start is called on the frame when a script is enabled just before
    ///     any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        _mainCamera = Camera.main;
        _rectTransform = GetComponent<RectTransform>();
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    protected virtual void Update()
    {
        GameObject focusedPlayer = Singleton<GameManager>.Instance.FocusedPlayer;
        if (focusedPlayer == null)
        {
            return;
        }
        // A point 1000 units along Direction makes the marker follow a heading rather than a
        // nearby location.
        Vector3 worldPos = focusedPlayer.transform.position + (Direction * 1000f);
        Vector3 screenPos = _mainCamera.WorldToScreenPoint(worldPos);

        // Negative z means the point is behind the camera. Clamping keeps the depth small, and
        // anything below -1 is hidden.
        screenPos = new Vector3(screenPos.x, screenPos.y, Mathf.Clamp(screenPos.z, -10, 10));
        _rectTransform.position = screenPos;
        _canvasGroup.alpha = screenPos.z < -1 ? 0 : 1;
    }
}
