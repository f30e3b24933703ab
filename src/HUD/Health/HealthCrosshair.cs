/*
 * Shows the focused player's health as the fill amount of an Image and tints it through a
 * ColorLerp. The fill eases toward health/100 each frame. A change larger than ShowHealthDelta
 * starts a one-second pop: during it the tint is ChangingColor, or AlertColor below DangerZone,
 * and afterwards it returns to PassiveColor. The player's stats are looked up only when the game
 * manager reports the ClientReady state.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthCrosshair : MonoBehaviour
{
    /// <summary>
    /// Per-frame health change, in health points, above which Pop is triggered; e.g. going from 60
    /// to 52 is a drop of 8, which pops with the default of 5.
    /// </summary>
    public float ShowHealthDelta = 5f;

    public float DangerZone = 25f;

    private ColorLerp _healthColorLerp;
    public Color PassiveColor;
    public Color ChangingColor;
    public Color AlertColor;

    private Image _healthImage;
    private EntityStats _playerStats;

    private float lastHealth = 0.0f;
    private float _timeToPop = 0.0f;

    private void OnStateChange(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.ClientReady)
        {
            _playerStats = GameManager.Instance.FocusedPlayer.GetComponent<EntityStats>();
        }
    }

    /// <summary>
    /// Reads health from the player's Health fluid effect; before the player's stats are known it
    /// reports 1.
    /// </summary>
    private float _health
    {
        get
        {
            if (!_playerStats)
            {
                return 1;
            }
            return _playerStats.GetFluidEffect(EEntityFluidEffectType.Health).GetValue();
        }
    }

    private void OnEnable()
    {
        GameManager.Instance.OnGameStateChange += OnStateChange;
    }

    private void OnDisable()
    {
    }

    // Use this for initialization
    void Start ()
	{
	    _healthImage = GetComponent<Image>();
	    _healthColorLerp = GetComponent<ColorLerp>();
        _healthColorLerp.TargetColor = new Color(1,1,1,0.2f);
	}
	
	// Update is called once per frame
	void Update () {
        float health = _health;
        // Moves 10% of the remaining gap each frame, so the bar eases rather than jumps; a health
        // of 100 gives a full fill.
        _healthImage.fillAmount = Mathf.Lerp(_healthImage.fillAmount, health / 100, 0.1f);

        if (Mathf.Abs(lastHealth - health) > ShowHealthDelta)
        {
            Pop();
        }
        lastHealth = health;

	    Color target = _healthColorLerp.TargetColor;
	    if (_timeToPop > 0)
	    {
            if (health < DangerZone)
                target = AlertColor;
            else
                target = ChangingColor;

            _timeToPop -= Time.deltaTime;
	    }
	    else
	        target = PassiveColor;
            
        _healthColorLerp.TargetColor = target;
	}

    public void Pop()
    {
        _timeToPop = 1;
    }
}
