/*
 * Sets only the y of this object's anchored RectTransform position and keeps its x.
 */
using UnityEngine;

public class ForcePosition : MonoBehaviour
{
    public void ForceY(float y)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
    }
}
