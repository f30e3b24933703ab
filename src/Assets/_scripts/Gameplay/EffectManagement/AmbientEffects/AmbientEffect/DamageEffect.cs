/*
 * Damage flash that fades out after each hit. It shows a directional overlay rotated toward where
 * the hit came from, relative to the player's yaw, or a directionless overlay when no direction is
 * given. TakeDamage restarts the fade, and the base class Update runs it down and hides both
 * overlays at the end.
 */
using UnityEngine;

public class DamageEffect : SmoothFadeAmbientEffect<DamageEffect>, IAmbientEffect
{
    public CanvasRenderer DirectionalDamage;
    public CanvasRenderer DirectionlessDamage;
    private RectTransform _overlayTransform;

    private CharacterMotorSimple _focusedPlayer;
    private float _directionalOffset;
    private bool _hasDirection;

    public void Start()
    {
        _overlayTransform = DirectionalDamage.GetComponent<RectTransform>();
        gameObject.SetActive(false);
    }

    protected override void OnUpdateLevelFade(float level)
    {
        if (_hasDirection)
        {
            DirectionalDamage.SetAlpha(level);
            DirectionlessDamage.SetAlpha(0);

            // Subtracting the hit yaw keeps the overlay pointing at the source as the player
            // turns. Example: a player and a source both at yaw 90 give a rotation of 0.
            float eyeRot = _focusedPlayer.LookRotationEulerCache.y;
            _overlayTransform.rotation = Quaternion.Euler(0, 0, eyeRot - _directionalOffset);
        }
        else
        {
            DirectionalDamage.SetAlpha(0);
            DirectionlessDamage.SetAlpha(level);
        }
    }

    protected override void OnLevelDisable()
    {
        _overlayTransform.gameObject.SetActive(false);
        DirectionlessDamage.gameObject.SetActive(false);
    }

    protected override void OnLevelEnable()
    {
        _overlayTransform.gameObject.SetActive(true);
        DirectionlessDamage.gameObject.SetActive(true);
    }

    public void TakeDamage(Vector3 direction, float amount)
    {
        // Directions with a length under about 0.32 count as directionless.
        _hasDirection = direction.sqrMagnitude > 0.1f;
        direction = direction.normalized;
        _focusedPlayer = Singleton<GameManager>.Instance.FocusedPlayer.GetComponent<CharacterMotorSimple>();

        if (_hasDirection)
        {
            _directionalOffset = Quaternion.LookRotation(-direction).eulerAngles.y;
        }

        // SetLevel(1) enables the overlays. The lines after it restart the fade from 2 toward 0,
        // so the first frames receive levels above 1.
        SetLevel(1f);
        _level = 2f;
        _targetLevel = 0;
    }
}
