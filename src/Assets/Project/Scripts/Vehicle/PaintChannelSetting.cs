/*
 * Serializable pair of a default paint colour and a slot mapping number.
 */
using System;
using UnityEngine;

[Serializable]
public class PaintChannelSetting
{
    public Color DefaultColor;
    public int SlotMapping;
}
