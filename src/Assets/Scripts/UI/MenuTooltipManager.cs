/*
 * Shared menu tooltip box. Callers set its text and position and then open it; Close deactivates
 * the container, and Start calls Close at launch.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTooltipManager : Singleton<MenuTooltipManager>
{
    public RectTransform Container;
    public Text Text;

    private void Start()
    {
        Close();
    }

    public void SetString(string s)
    {
        Text.text = s;
    }

    public void SetPosition(Vector3 pos)
    {
        Container.position = pos;
    }

    public void Close()
    {
        Container.gameObject.SetActive(false);
    }

    public void Open()
    {
        Container.gameObject.SetActive(true);
    }
}
