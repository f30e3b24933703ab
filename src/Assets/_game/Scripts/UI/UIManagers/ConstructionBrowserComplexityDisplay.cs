/*
 * Shows a slider of how much of the build limit for the current cost type is used in the structure
 * area where the focused player stands. Each frame it positions itself under HangRect, or at a
 * fixed corner when HangRect is inactive. It then looks up the structure manager at the player's
 * position and eases the slider value and fill colour toward the resulting ratio. Every game-state
 * change hides it; a tracked player is set only in ClientReady. SetCostType picks the type and
 * shows the display.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstructionBrowserComplexityDisplay : Singleton<ConstructionBrowserComplexityDisplay>
{
    public const float ShowThreshold = 0.5f;

    public Color BadColor;
    public Color GoodColor;

    public RectTransform HangRect;
    public Slider Slider;
    private Image _sliderBackground;
    private float _targetValue;

    private RectTransform _rectTransform;
    private GameObject _player;

    public EStructureCostType CurrentType;

    public override void Awake()
    {
        base.Awake();
        _rectTransform = GetComponent<RectTransform>();
        _sliderBackground = Slider.fillRect.GetComponent<Image>();
        _sliderBackground.color = GoodColor;
        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
        Hide();
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        Hide();
        if (newState == EGameState.ClientReady)
        {
            _player = Singleton<GameManager>.Instance.FocusedPlayer;
        }
        else
        {
            _player = null;
        }
    }

    public void Update()
    {
        if (HangRect.gameObject.activeInHierarchy)
        {
            // Sits directly below HangRect, at HangRect's anchored position shifted down by its
            // height.
            _rectTransform.anchoredPosition = HangRect.anchoredPosition - new Vector2(0, HangRect.rect.height);
        }
        else
        {
            _rectTransform.anchoredPosition = new Vector2(16, -16);
        }

        // Positioning still runs without a player, but the ratio and colour do not update.
        if (_player == null) return;

        StructureManager currentStructureManager = Singleton<ConstructionManager>.Instance.GetStructureCellManager(_player.transform.position);
        SetCurrentStructureManager(currentStructureManager);

        // Frame-rate-scaled easing: at 60 fps the slider covers about a sixth of the remaining gap
        // each frame.
        Slider.value = Mathf.Lerp(Slider.value, _targetValue, Time.deltaTime * 10);
        // The fill stays GoodColor up to 0.75 and reaches BadColor at 1.0. A value of 0.875 gives
        // (0.125 × 4) = 0.5, halfway between the two.
        _sliderBackground.color = Color.Lerp(GoodColor, BadColor, Mathf.Clamp01((Slider.value - 0.75f) * 4f));
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void SetCostType(EStructureCostType type)
    {
        CurrentType = type;
        Show();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void SetCurrentStructureManager(StructureManager currentStructureManager)
    {
        // No structure manager at the player's position means the target is 0.
        if (currentStructureManager == null)
        {
            _targetValue = 0;
            return;
        }
        // Used cost divided by the limit for the type; the cast makes this float division, so 150
        // of 200 gives 0.75.
        float result = (currentStructureManager.GetBuildLimitCost(CurrentType) / (float)ConstructionManager.StructureCostLimits[CurrentType]);
        _targetValue = result;
    }
}
