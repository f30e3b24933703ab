/*
 * Holds three character tabs and keeps one of them open, tracked in _currentWindow. Opening the
 * window always starts on the slots tab and closes the other two. Each Open… method returns early
 * if its tab is already current; otherwise it closes the current tab, opens the requested one and
 * records it.
 */
using UI;
using UnityEngine;

public class CharacterWindow : SimpleWindow<CharacterWindow>
{
    public CharacterSlotsWindow CharacterSlots;
    public CharacterStatsWindow CharacterStats;
    public CharacterOptionsWindow CharacterOptions;

    /// <summary>
    /// Null until OnOpen runs. The Open… methods call Close on it, so they need OnOpen to have run
    /// first.
    /// </summary>
    private ISimpleWindow _currentWindow;

    public override string WindowName
    {
        get { return "CharacterWindow"; }
    }

    protected override void Initialise()
    {
    }

    protected override void OnClose()
    {
    }

    protected override void OnOpen()
    {
        this._currentWindow = this.CharacterSlots;
        this._currentWindow.Open();

        this.CharacterStats.Close();
        this.CharacterOptions.Close();
    }

    public void OpenCharacterSlots()
    {
        if (ReferenceEquals(this._currentWindow, this.CharacterSlots))
            return;

        this._currentWindow.Close();
        this.CharacterSlots.Open();
        this._currentWindow = this.CharacterSlots;
    }

    public void OpenCharacterStats()
    {
        if (ReferenceEquals(this._currentWindow, this.CharacterStats))
            return;

        this._currentWindow.Close();
        this.CharacterStats.Open();
        this._currentWindow = this.CharacterStats;
    }

    public void OpenCharacterOptions()
    {
        if (ReferenceEquals(this._currentWindow, this.CharacterOptions))
            return;

        this._currentWindow.Close();
        this.CharacterOptions.Open();
        this._currentWindow = this.CharacterOptions;
    }
}
