/*
 * Describes one machine gauge: a localized label, delegates that are read for the current value
 * and range, and colour stops blended by value. The Add methods return the bar so stops can be
 * chained, and Clear drops both delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineBar
{
    public Vector2Delegate Range;
    public ValueDelegate Value;

    public LocalizedTerm LabelKey;

    private readonly List<ColorFloatPair> _foregroundColors;
    private readonly List<ColorFloatPair> _backgroundColors;

    public MachineBar(string labelKey, ValueDelegate value, Vector2Delegate range)
    {
        LabelKey = new LocalizedTerm(labelKey);
        Value = value;
        Range = range;

        _foregroundColors = new List<ColorFloatPair>();
        _backgroundColors = new List<ColorFloatPair>();
    }

    public MachineBar AddForegroundColor(ColorFloatPair color)
    {
        _foregroundColors.Add(color);
        return this;
    }

    public MachineBar AddBackgroundColor(ColorFloatPair color)
    {
        _backgroundColors.Add(color);
        return this;
    }

    public Color GetBackgroundColor()
    {
        float value = Value();
        return GetColorFromArray(value, _backgroundColors);
    }

    public Color GetForegroundColor()
    {
        float value = Value();
        return GetColorFromArray(value, _foregroundColors);
    }

    /// <summary>
    /// Finds the nearest stop below the value and the nearest stop at or above it, then blends
    /// between them linearly. For example, red at 0 and green at 100 with a value of 25 gives a
    /// colour a quarter of the way from red to green.
    /// </summary>
    private static Color GetColorFromArray(float value, List<ColorFloatPair> list)
    {
        // No stops gives a fixed light grey; a single stop is used for every value.
        if (list.Count == 0)
            return new Color32(200, 200, 200, 255);
        if (list.Count == 1)
            return list[0].Color;

        ColorFloatPair bestLower = null;
        ColorFloatPair bestUpper = null;

        //Gets the bounding sections to blend between
        for (int i = 0; i < list.Count; i++)
        {
            ColorFloatPair cf = list[i];
            if (cf.Value < value)
            {
                //Lower than the value
                if (bestLower == null || bestLower.Value < cf.Value) //Higher than the last lower one
                    bestLower = cf;
            }
            else if (cf.Value >= value) //Higher than value
            {
                if (bestUpper == null || bestUpper.Value >= cf.Value) //Lower than the last higher one
                    bestUpper = cf;
            }
        }

        // Values outside all stops take the colour of the closest end stop.
        if (bestLower == null)
            return bestUpper.Color;
        if (bestUpper == null)
            return bestLower.Color;

        // The divisor cannot be zero, since the lower stop is strictly below the value and the
        // upper one is at or above it.
        float lerpValue = (value - bestLower.Value) / (bestUpper.Value - bestLower.Value);

        return Color.Lerp(bestLower.Color, bestUpper.Color, lerpValue);
    }

    public delegate float ValueDelegate();

    public delegate Vector2 Vector2Delegate();

    public void Clear()
    {
        Value = null;
        Range = null;
    }
}
