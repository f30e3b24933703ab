/*
 * Places a screen-space marker over a world position every frame and shows the distance to it, a
 * territory label, an optional icon and a progress fill. SetData stores the target and sets up the
 * widgets. Update projects the stored position through the main camera, moves the RectTransform to
 * that point and sets the CanvasGroup alpha from distance and depth. Init runs from both Awake and
 * SetData, so the cached camera and components exist even if SetData is called first.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeaconMarker : MonoBehaviour
{
    public Image ProgressWipe;
    public Image Sprite;
    public Text DistanceText;
    public Text TerritoryName;

    /// <summary>
    /// World position set by SetData. It is protected so a subclass that overrides Update can read
    /// it.
    /// </summary>
    protected Vector3 CurrentPosition;

    private Camera _mainCamera;
    private RectTransform _rectTransform;
    private CanvasGroup _canvasGroup;
    private bool _isInit;

    private void Awake()
    {
        this.Init();
    }

    private void Init()
    {
        // Guard makes Init run its body once, whichever of Awake or SetData calls it first.
        if (this._isInit) return;
        this._isInit = true;

        this._mainCamera = Camera.main;
        this._rectTransform = this.GetComponent<RectTransform>();
        this._canvasGroup = this.GetComponent<CanvasGroup>();
    }

    public void SetData(Vector3 position,
        string territoryName,
        float markerPercentage,
        string iconName)
    {
        this.Init();
        this.CurrentPosition = position;

        if (string.IsNullOrEmpty(iconName))
        {
            this.Sprite.sprite = null;
            this.Sprite.gameObject.SetActive(false);
        }
        else
        {
            this.Sprite.sprite = SpriteResourceLoader.GetSprite(iconName, false);
            this.Sprite.gameObject.SetActive(true);
        }

        // Zero or a negative value hides the wipe. A value such as 0.5 shows a half-filled wipe.
        if (markerPercentage <= 0f)
        {
            this.ProgressWipe.gameObject.SetActive(false);
        }
        else
        {
            this.ProgressWipe.gameObject.SetActive(true);
            this.ProgressWipe.fillAmount = markerPercentage;
        }

        this.TerritoryName.text = territoryName;
    }

    protected virtual void Update()
    {
        // Rounded to whole metres from the camera, not the player transform; the same value feeds
        // both the label and the opacity.
        var dist = Mathf.Round(Vector3.Distance(this._mainCamera.transform.position, this.CurrentPosition));

        // Scale the opacity of the beacon's icon based on how close to the player they are
        var x = Mathf.Clamp(dist, 0f, 20f);
        // Examples: dist 5 gives opacity 0.25, and dist 20 or more gives 1. Markers fade towards
        // invisible as the camera gets close.
        var opacity = x / 20;
        this.DistanceText.text = string.Format("{0}m", dist);

        var cameraToScreenPoint = this._mainCamera.WorldToScreenPoint(this.CurrentPosition);
        // Depth is clamped to the range -10 to 10. A negative z means the point lies behind the
        // camera.
        cameraToScreenPoint = new Vector3(cameraToScreenPoint.x, cameraToScreenPoint.y, Mathf.Clamp(cameraToScreenPoint.z, -10f, 10f));
        this._rectTransform.position = cameraToScreenPoint;
        // Points more than 1 unit behind the camera get alpha 0, which hides the mirrored
        // projection WorldToScreenPoint produces for them.
        var num2 = (cameraToScreenPoint.z < -1f) ? 0 : 1;
        this._canvasGroup.alpha = num2 * opacity;
    }
}
