/*
 * Colours an inner and an outer temperature bar from the focused player's stats and picks a frame
 * for the outer bar's sprite animation every frame. Player stats are fetched when the game reaches
 * ClientReady; before that both readings are 0. Numbers are written only while the bar is in focus
 * or during a timed pop; otherwise the text colours fade toward clear.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TemperatureBar : MonoBehaviour
{
    public Image InnerBar;
    public Image OuterBar;
    public Color[] InnerColors;
    public Color[] OuterColors;

    public Vector2 TemperatureLimits = new Vector2(-60f, 100f);
    public Vector2 SafeInternalLimits = new Vector2(15f, 25f);

    public float MiddlePoint = 20f;

    private SimpleSpriteAnimation _outsideBarAnimation;
    private EntityStats _playerStats;
    public Text OuterTextDisplay;
    private ColorLerp _outerTextColorLerp;

    public Text InnerTextDisplay;
    private ColorLerp _innerTextColorLerp;
    public bool IsInFocus;
    private bool _isPopping;

    /// <summary>
    /// The outside reading is the external temperature effect's velocity, not its value.
    /// </summary>
    private float _outsideTemp
    {
        get
        {
            if (!_playerStats)
            {
                return 0;
            }
            var temp = _playerStats.GetFluidEffect(EEntityFluidEffectType.ExternalTemperature);
            return temp.GetVelocity();
        }
    }
    private float _insideTemp
    {
        get
        {
            if (!_playerStats)
            {
                return 0;
            }
            return _playerStats.GetFluidEffect(EEntityFluidEffectType.InternalTemperature).GetValue();
        }
    }

    private void Start()
    {
        _outsideBarAnimation = GetComponentInChildren<SimpleSpriteAnimation>();
        Singleton<GameManager>.Instance.OnGameStateChange += OnStateChange;
        _innerTextColorLerp = InnerTextDisplay.GetComponent<ColorLerp>();
        _outerTextColorLerp = OuterTextDisplay.GetComponent<ColorLerp>();
    }

    private void OnStateChange(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.ClientReady)
        {
            _playerStats = Singleton<GameManager>.Instance.FocusedPlayer.GetComponent<EntityStats>();
        }
    }

    private void Update()
    {
        InnerBar.color = CalcColor(_insideTemp, TemperatureLimits.x, TemperatureLimits.y, InnerColors);
        OuterBar.color = CalcColor(_outsideTemp, TemperatureLimits.x, TemperatureLimits.y, OuterColors);
        _outsideBarAnimation.Value = GetFrame();

        if (IsInFocus || _isPopping)
        {
            _innerTextColorLerp.TargetColor = Color.white;
            _outerTextColorLerp.TargetColor = Color.white;

            OuterTextDisplay.text = _outsideTemp.ToString("0");
            InnerTextDisplay.text = _insideTemp.ToString("0");
        }
        else if(!_isPopping)
        {
            _innerTextColorLerp.TargetColor = Color.clear;
            _outerTextColorLerp.TargetColor = Color.clear;
        }

    }

    /// <summary>
    /// Maps the value onto the palette: with limits -60..100 and five colours, 20 lands exactly on
    /// colours[2] and 40 halfway between colours[2] and colours[3]. Values outside the limits clamp
    /// to the end colours.
    /// </summary>
    private Color CalcColor(float value, float min, float max, Color[] colors)
    {
        float colorLookup = ((value - min) / (max - min));
        colorLookup *= colors.Length - 1;
        colorLookup = Mathf.Clamp(colorLookup, 0f, colors.Length - 1);
        var lower = Mathf.FloorToInt(colorLookup);
        var upper = Mathf.CeilToInt(colorLookup);
        float lerp = colorLookup - lower;
        return Color.Lerp(colors[lower], colors[upper], lerp);
    }

    /// <summary>
    /// At or above MiddlePoint the frame counts down from the last one as the reading rises; below
    /// it, the frame counts up from 0 as the reading nears MiddlePoint. With 10 frames, midpoint 20
    /// and limits -60..100, 60 gives 9 - 5 = 4, 20 gives 9, -20 gives 5 and -60 gives 0.
    /// </summary>
    private int GetFrame()
    {
        int totalFrames = _outsideBarAnimation.Frames.Length;
        int frame = 0;
        if (_outsideTemp >= MiddlePoint)
        {
            float amount = (_outsideTemp - MiddlePoint) / (TemperatureLimits.y - MiddlePoint);
            frame = (int)(totalFrames * amount);
            frame = (totalFrames - 1) - frame;
        }
        else
        {
            float amount = 1-System.Math.Abs((_outsideTemp - MiddlePoint) / (TemperatureLimits.x - MiddlePoint));
            frame = (int)(totalFrames * amount);
        }
        return frame;
    }

    public void Pop(float seconds)
    {
        _isPopping = true;
        // Text stays shown for the given seconds, and then StopPop clears the flag.
        Invoke("StopPop", seconds);
    }

    private void StopPop()
    {
        _isPopping = false;
    }
}
