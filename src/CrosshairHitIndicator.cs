using UnityEngine;
using UnityEngine.UI;

public class CrosshairHitIndicator : MonoBehaviour
{
    public float AlphaValue;
    private Image _image;
    public float FadeSpeed = 2f;

    public void Start()
    {
        _image = GetComponent<Image>();
    }

    /// <summary>
    ///     Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    public void Update()
    {
        // Setting AlphaValue to 1 shows the marker; at FadeSpeed 2 it is gone after half a second.
        if (AlphaValue > 0)
        {
            AlphaValue -= FadeSpeed * Time.deltaTime;
            _image.color = new Color(1, 1, 1, Mathf.Max(0, AlphaValue));
        }
    }
}
