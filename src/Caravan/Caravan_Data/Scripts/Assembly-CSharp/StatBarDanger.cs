using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StatBarDanger : StatBar
{
    protected bool _flashOn;

    public IFluidEffectStatBar FluidEffect;

    public Slider GoodSlider;

    public Slider BadSlider;

    public Image IconImage;

    public Slider ArrowDownSlider;

    public GameObject ArrowDownSliderGO;

    public Slider ArrowUpSlider;

    public GameObject ArrowUpSliderGO;

    public Text ArrowDownText;

    public Text ArrowUpText;

    public Text DisplayText;

    public Image FlashingIcon;

    public float FlashRate = 1f;

    protected float _nextFade;

    protected int _currentAlertLevel;

    protected float _dangerMax;

    protected float _dangerMin;

    protected float _maxValue;

    protected float _minValue;

    protected int _currentTimeValue;

    private Material _velocityMaterial;

    private int _velocityPropertyId;

    public float DownArrowOffset;

    public float UpArrowOffset;

    private float _velocityOffset;

    private float _slowestVelocity;

    public RectTransform SliderPanel;

    private bool _lastIsOpen;

    private LocalizedTerm _currentAlertString;

    private Transform _transform;

    public override void Awake()
    {
        _transform = transform;
        base.Awake();
    }

    public void Start()
    {
        _lastIsOpen = false;
        var image = GoodSlider.fillRect.GetChild(0).GetComponent<Image>();
        _velocityMaterial = Instantiate(image.material);
        image.material = _velocityMaterial;
        BadSlider.fillRect.GetChild(0).GetComponent<Image>().material = _velocityMaterial;
        _velocityPropertyId = Shader.PropertyToID("_Direction");

        ChangeAlertLevel(_currentAlertLevel, _currentAlertString.Term);
    }

    public override void SetBar(IFluidEffectStatBar effect, EEntityFluidEffectType type, bool isAlertBox)
    {
        Type = type;
        FluidEffect = effect;
        if (IconImage != null)
        {
            IconImage.sprite = SpriteResourceLoader.GetSprite(effect.GetIcon());
        }
        _dangerMin = FluidEffect.GetMinDanger();
        _dangerMax = FluidEffect.GetMaxDanger();
        _maxValue = FluidEffect.GetMaxValue();
        _minValue = FluidEffect.GetMinValue();
        _slowestVelocity = _maxValue / 100000f;
        var color = effect.GetColor();
        GoodSlider.fillRect.GetChild(0).GetComponent<Image>().color = color;
        GoodSlider.fillRect.GetComponent<Image>().color = Color.Lerp(color, new Color32(51, 51, 51, 255), 0.2f);
    }

    public virtual void Update()
    {
        float value = FluidEffect.GetValue();
        float num = FluidEffect.GetRealVelocity();
        SetMaterialVelocity(num);
        if (!_currentAlertString.Valid)
        {
            _currentAlertString.Recalculate();
            DisplayText.text = _currentAlertString.String;
        }
        if (value < _dangerMin)
        {
            float num2 = (value - _minValue) / (_dangerMin - _minValue);
            GoodSlider.value = num2;
            if (num > 0f)
            {
                var timeToRange = FluidEffect.GetTimeToRange(_dangerMax, _dangerMin);
                if (timeToRange < 3600)
                {
                    ArrowDownSliderGO.SetActive(false);
                    ArrowUpSliderGO.SetActive(true);
                    ArrowUpSlider.value = 1f - Mathf.Clamp(num2 - UpArrowOffset, 0.05f, 0.91f);
                    SetTimeString(timeToRange);
                }
                else
                {
                    ArrowDownSliderGO.SetActive(false);
                    ArrowUpSliderGO.SetActive(false);


                }
            }
            else
            {
                if (num <= 0)
                {
                    var timeToRange = FluidEffect.GetTimeToRange(_minValue, _minValue - 10f);
                    if (timeToRange < 3600)
                    {
                        ArrowUpSliderGO.SetActive(false);
                        ArrowDownSliderGO.SetActive(true);
                        ArrowDownSlider.value = Mathf.Clamp(num2 + DownArrowOffset, 0.05f, 0.85f);
                        SetTimeString(timeToRange);
                    }
                    else
                    {
                        ArrowDownSliderGO.SetActive(false);
                        ArrowUpSliderGO.SetActive(false);
                    }
                }
            }
        }
        else
        {
            GoodSlider.value = 1f;
            float num3 = (value - _dangerMin) / (_dangerMax - _dangerMin);
            BadSlider.value = num3;
            if (num > _slowestVelocity)
            {
                ArrowDownSliderGO.SetActive(true);
                ArrowUpSliderGO.SetActive(false);
                ArrowDownSlider.value = Mathf.Clamp(num3 + DownArrowOffset, 0.05f, 0.85f);
                SetTimeString(9999f);
            }
            else
            {
                if (num < _slowestVelocity)
                {
                    var timeToRange = FluidEffect.GetTimeToRange(_dangerMin, _minValue);
                    ArrowUpSliderGO.SetActive(false);
                    ArrowDownSliderGO.SetActive(true);
                    ArrowDownSlider.value = Mathf.Clamp(num3 + DownArrowOffset, 0.05f, 0.85f);
                    SetTimeString(timeToRange);
                }
                else
                {
                    ArrowDownSliderGO.SetActive(false);
                    ArrowUpSliderGO.SetActive(false);
                }
            }
        }
        if (FlashingIcon != null && _nextFade <= Time.time)
        {
            _flashOn = !_flashOn;
            FlashingIcon.CrossFadeAlpha(_flashOn ? 1 : 0, _flashOn ? FlashRate / 2f : FlashRate, true);
            _nextFade = Time.time + FlashRate;
        }
    }

    private void SetMaterialVelocity(float velocity)
    {
        _velocityOffset += velocity * Time.deltaTime * 4f;
        _velocityMaterial.SetVector(_velocityPropertyId, new Vector4(Mathf.Repeat(-_velocityOffset * 2f, 1f), 0f, 0f, 0f));
    }

    private void SetTimeString(float timeToRange)
    {
        if (((int)timeToRange != _currentTimeValue) && timeToRange < 100f || (timeToRange >= 100f && (_currentTimeValue < 100 || (int)(timeToRange / 60f) != (int)(_currentTimeValue / 60f))))
        {
            string text;
            if (timeToRange > 9998f)
            {
                text = System.Globalization.NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol;
            }
            else
            {
                text = (timeToRange < 100f) ? timeToRange.ToString("####") + "s" : (timeToRange / 60f).ToString("####") + "m";
            }
            if (ArrowDownSliderGO != null)
            {
                ArrowDownText.text = text;
            }
            if (ArrowUpSliderGO != null)
            {
                ArrowUpText.text = text;
            }
        }
        _currentTimeValue = (int)timeToRange;
    }

    public void ChangeAlertLevel(int newLevel, string alertString = "")
    {
        _currentAlertLevel = newLevel;
        _currentAlertString = new LocalizedTerm(alertString);

        if (newLevel < 1)
        {
            Singleton<DisabledTransformStore>.Instance.SetStored(_transform, true);
        }
        else
        {
            Singleton<DisabledTransformStore>.Instance.SetStored(_transform, false);
            FlashingIcon = null;
            IconImage.CrossFadeAlpha(1f, 0.1f, true);
            _currentTimeValue = 0;
            Priority = _currentAlertLevel;
            DisplayText.text = _currentAlertString.String;
            Invoke("SetIsOpen", 0.1f);
            if (newLevel == 1 || newLevel == 2)
            {
                BadSlider.gameObject.SetActive(false);
            }
            else if (newLevel == 3)
            {
                BadSlider.gameObject.SetActive(false);
                FlashingIcon = IconImage;
            }
            else
            {
                BadSlider.gameObject.SetActive(true);
                GoodSlider.value = 1f;
                FlashingIcon = IconImage;
            }
        }
    }

    public void SetIsOpen()
    {
        bool flag = _currentAlertLevel > 1;
        if (flag != _lastIsOpen)
        {
            _lastIsOpen = flag;
            RectTransform rectTransform = IconImage.rectTransform;
            rectTransform.anchoredPosition = new Vector2(flag ? 30 : 15, rectTransform.anchoredPosition.y);
            SliderPanel.anchoredPosition = new Vector2(flag ? 30 : 15, SliderPanel.anchoredPosition.y);
            rectTransform.sizeDelta = new Vector2(flag ? 60 : 30, rectTransform.sizeDelta.y);
            SliderPanel.sizeDelta = new Vector2(flag ? -60 : -30, SliderPanel.sizeDelta.y);
            DisplayText.gameObject.SetActive(flag);
            LayoutElement.minHeight = (flag ? 60 : 30);
        }
    }

    public void OnDestroy()
    {
    }

    public virtual bool IsVisible()
    {
        return _currentAlertLevel > 0;
    }

    public override void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.SetAlertLevel)
        {
            KeyValuePair<int, string> keyValuePair = (KeyValuePair<int, string>)eventData.Data;
            ChangeAlertLevel(keyValuePair.Key, keyValuePair.Value);
            return;
        }
        if (eventData.EventType == EEntityEventType.AttentionRequired)
        {
            return;
        }
    }

}
