/*
 * Each frame shows the game manager's loading text in upper case and copies its loading progress
 * into the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelLoadingText : MonoBehaviour
{
    private Text _text;

    public Slider Slider;

    private void Start()
    {
        _text = GetComponent<Text>();
    }

    private void Update()
    {
        _text.text = Singleton<GameManager>.Instance.LoadingText.ToUpper();

        while (Slider.value > 1f)
            Slider.value--;

        Slider.value = Singleton<GameManager>.Instance.LoadingProgress;
    }
}
