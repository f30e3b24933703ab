/*
 * Base for the character tabs: opening a tab turns Glow white, and closing it makes Glow
 * transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class CharacterSubWindow<T> : SimpleWindow<T> where T : CharacterSubWindow<T>
{
    public Image Glow;

    protected override void OnOpen()
    {
        this.Glow.color = Color.white;
    }

    protected override void OnClose()
    {
        this.Glow.color = Color.clear;
    }
}
