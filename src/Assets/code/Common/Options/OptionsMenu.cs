/*
 * Options window that holds a pending OptionsConfiguration while it is open. OnOpen copies the
 * configuration from OptionsManager and initialises the control bindings, and OptionsComponent
 * widgets read and write it through GetConfig and SetConfig. Apply hands it to OptionsManager,
 * saves the control bindings and closes the window. Update picks the visible tab from the three
 * toggles, and Reset restores defaults only for the current tab.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionsMenu : SimpleWindow<OptionsMenu>, ISimpleWindow
{
    public override string WindowName
    {
        get
        {
            return "OptionsWindow";
        }
    }

    public ControlMenuManager ControlManager;

    public GameObject ControlsContainer;

    public Toggle ControlsToggle;

    public Tab CurrentTab;

    public GameObject GraphicsContainer;

    public Toggle GraphicsToggle;

    public Button ResetControlsButton;

    public GameObject SoundContainer;

    public Toggle SoundToggle;

    private OptionsManager _optionsManager;

    private OptionsConfiguration _tempConfiguration;

    private MainMenuEvents _events;

    public OptionsConfiguration GetConfig()
    {
        return _tempConfiguration;
    }

    public void SetConfig(OptionsConfiguration newConfig)
    {
        _tempConfiguration = newConfig;
    }

    protected override void Initialise()
    {
        
    }

    protected override void OnOpen()
    {
        // Removing old listeners first keeps repeated opens from adding the reset handler more
        // than once.
        ResetControlsButton.onClick.RemoveAllListeners();
        ResetControlsButton.onClick.AddListener(new UnityAction(OnResetClicked));

        this._optionsManager = Singleton<OptionsManager>.Instance;
        _events = transform.GetComponentInAncestors<MainMenuEvents>();
        this._tempConfiguration = _optionsManager.CurrentOptions;
        // Runs on every open so the binding rows and the sensitivity reflect the player's current
        // maps.
        this.ControlManager.Init();
        base.gameObject.SetActive(true);
    }




    private void OnResetClicked()
    {
        OptionsConfiguration defaultOptions = this._optionsManager.GetDefaultOptionsConfiguration();

        // Graphics and Sound defaults go into the pending config only; nothing takes effect until
        // Apply.
        switch (this.CurrentTab)
        {

            case Tab.Controls:
                this.ControlManager.ResetControls();
                break;
            case Tab.Graphics:
                this._tempConfiguration.Graphics = defaultOptions.Graphics;

                break;
            case Tab.Sound:
                this._tempConfiguration.Sound = defaultOptions.Sound;
                break;
        }

        Refresh();
    }

    void Refresh()
    {
        // Without includeInactive, only widgets on active objects are refreshed; widgets in hidden
        // tabs refresh through OnEnable when they are shown.
        var opts = gameObject.GetComponentsInChildren<OptionsComponent>();

        for (int i = 0; i < opts.Length; i++)
        {
            opts[i].UpdateValueFromConfig();
        }
    }

    void Update()
    {
        // The first toggle that is on wins, checked in the order graphics, sound, controls; when
        // none is on, the previous tab stays.
        if (this.GraphicsToggle.isOn)
        {
            this.CurrentTab = Tab.Graphics;
            this.GraphicsContainer.SetActive(true);
            this.SoundContainer.SetActive(false);
            this.ControlsContainer.SetActive(false);
            ResetControlsButton.gameObject.SetActive(true);
        }
        else if (this.SoundToggle.isOn)
        {
            this.CurrentTab = Tab.Sound;
            this.GraphicsContainer.SetActive(false);
            this.SoundContainer.SetActive(true);
            this.ControlsContainer.SetActive(false);
            ResetControlsButton.gameObject.SetActive(true);
        }
        else if(this.ControlsToggle.isOn)
        {
            this.CurrentTab = Tab.Controls;
            this.GraphicsContainer.SetActive(false);
            this.SoundContainer.SetActive(false);
            this.ControlsContainer.SetActive(true);
            ResetControlsButton.gameObject.SetActive(true);
        }
    }

    public void Apply()
    {
        // The configuration is handed over before the control maps are saved, and then the window
        // closes.
        this._optionsManager.SetNewConfiguration(this._tempConfiguration);
        this.ControlManager.Apply();

        Close();
    }

    protected override void OnClose()
    {
        // Falls back to the singleton when no MainMenuEvents was found above the window on open.
        if (_events == null)
        {
            _events = Singleton<MainMenuEvents>.Instance;
        }
        this._events.UpdateFromState(Singleton<GameManager>.Instance.GameState);
    }

    public enum Tab
    {
        Graphics,
        Sound,
        Controls
    }
}
