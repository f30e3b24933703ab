/*
 * Positions and fades the crosshair images each frame from the focused player's perspective and
 * sighted amount. In third person, the straight image fades out as aiming begins and the angled
 * one fades in, while the crosshair slides toward the sighted position. In first person, only the
 * straight image is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crosshair : MonoBehaviour
{
    public Image StraightImage;
    public Image AngledImage;

    public Vector2 FirstPersonPosition;
    public Vector2 ThirdPersonPosition;
    public Vector2 ThirdPersonSightedPosition;

    private CharacterMotorSimple _focusedPlayer;

    public bool DontFade = false;

    private RectTransform _transform;

    public void Start()
    {
        _transform = GetComponent<RectTransform>();
    }

    /// <summary>
    ///     Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // The focused player's motor is looked up lazily and cached, and the frame is skipped
        // while no player is focused.
        if (_focusedPlayer == null)
        {
            GameObject focusedPlayer = Singleton<GameManager>.Instance.FocusedPlayer;
            if (focusedPlayer != null)
            {
                _focusedPlayer = focusedPlayer.GetComponent<CharacterMotorSimple>();
            }
            else
            {
                return;
            }
        }

        var sightedAmount = _focusedPlayer.State.SightedAmount;
        var currentPerspective = _focusedPlayer.State.Perspective;
        // Swap angled and upright crosshairs based on view and aim.
        if ((currentPerspective == EPerspective.ThirdPerson) != AngledImage.isActiveAndEnabled)
        {
            AngledImage.gameObject.SetActive(currentPerspective == EPerspective.ThirdPerson);
            _transform.anchoredPosition = Vector2.zero;
        }

        if (_focusedPlayer.State.Perspective == EPerspective.ThirdPerson)
        {
            // The two fades overlap: at a sighted amount of 0.5, the straight alpha is 1 - 0.833 =
            // 0.167 and the angled alpha is (0.5 - 0.4) / 0.6 = 0.167. The angled image takes the
            // straight image's color with its own alpha.
            StraightImage.color = StraightImage.color.WithAlpha(1f - Mathf.InverseLerp(0, .6f, sightedAmount));
            AngledImage.color = StraightImage.color.WithAlpha(Mathf.InverseLerp(.4f, 1, sightedAmount));
            _transform.anchoredPosition = Vector2.Lerp(ThirdPersonPosition, ThirdPersonSightedPosition, sightedAmount);
        }
        else
        {
            if (DontFade)
            {
                StraightImage.color = StraightImage.color.WithAlpha(1);
                AngledImage.color = Color.clear;
            }
            else
            {
                // Without DontFade, first-person aiming fades the straight image out linearly, and
                // the angled image's color is left unchanged.
                StraightImage.color = StraightImage.color.WithAlpha(1f - sightedAmount);
            }
        }
    }
}
