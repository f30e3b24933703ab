/*
 * Lays out three hotbar columns each frame, including in the editor. The middle column takes its
 * minimum width. Each side column takes half of the leftover screen width less Margin, capped at
 * its own MaxWidth. All three span the full screen height.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class HotBarLayout : MonoBehaviour
{
    [Serializable]
    public class LayoutConfiguration
    {
        public RectTransform Transform;
        public float MaxWidth;
        public float MinWidth;

        /// <summary>
        /// Raises MaxWidth to at least MinWidth; once that has run, the second line can no longer
        /// change MinWidth.
        /// </summary>
        public void Validate()
        {
            MaxWidth = Mathf.Max(MaxWidth, MinWidth);
            MinWidth = Mathf.Min(MaxWidth, MinWidth);
        }
    }

    public float Margin = 1f;

    public LayoutConfiguration LeftColumn;
    public LayoutConfiguration MiddleColumn;
    public LayoutConfiguration RightColumn;

    public void LateUpdate()
    {
        int displayHeight = Screen.height;
        LeftColumn.Validate();
        MiddleColumn.Validate();
        RightColumn.Validate();

        // Set up alignment
        LeftColumn.Transform.anchoredPosition = new Vector2(0, 0);
        MiddleColumn.Transform.anchoredPosition = new Vector2(0, 0);
        RightColumn.Transform.anchoredPosition = new Vector2(0, 0);

        // Set up widths
        float middleWidth = MiddleColumn.MinWidth;
        // Example: a screen 1920 wide with a middle of 600 and a margin of 1 gives (1920-600)/2-1
        // = 659 per side before each side's MaxWidth cap.
        float actualSideWidth = (Screen.width - middleWidth) / 2f - Margin;
        float leftWidth = Math.Min(actualSideWidth, LeftColumn.MaxWidth);
        float rightWidth = Math.Min(actualSideWidth, RightColumn.MaxWidth);

        LeftColumn.Transform.sizeDelta = new Vector2(leftWidth, displayHeight);
        MiddleColumn.Transform.sizeDelta = new Vector2(middleWidth, displayHeight);
        RightColumn.Transform.sizeDelta = new Vector2(rightWidth, displayHeight);
    }
}
