/*
 * Singleton fill indicator for throw charge. SetValue writes the fill and cancels any timeout,
 * SetActive shows half or empty, and SetTimeout starts a timer after which Update hides the
 * indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThrowChargeIndicator : Singleton<ThrowChargeIndicator>
{
    private Image _image;

    private float _timer;
    private float _timeout = float.MaxValue;
    public float TransitionSpeed = 0.1f;

    private void Start()
    {
        _image = GetComponent<Image>();
        SetActive(false);
    }

    public void Update()
    {
        if (_timer > _timeout)
        {
            SetActive(false);
        }
        else
        {
            _timer += Time.deltaTime;
        }
    }

    public void SetValue(float value)
    {
        _image.fillAmount = value;
        // Any new value cancels a pending timeout, so SetTimeout must come after SetValue.
        _timeout = float.MaxValue;
    }

    public void SetActive(bool value)
    {
        SetValue(value ? 0.5f : 0f);
        if (!value)
        {
            _timeout = float.MaxValue;
        }
    }
    public void SetTimeout(float time)
    {
        _timer = 0;
        _timeout = time;
    }
}
