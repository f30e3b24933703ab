/*
 * Builds and runs the key-binding part of the options menu on top of Rewired. Init reads the
 * current player's keyboard map, mouse map and input behavior, then fills a pooled list of
 * OptionsControlAssigner rows, one per assignable button action. A left click on a row starts a
 * capture, and Update polls the keyboard and mouse each frame for up to five seconds. The captured
 * ElementAssignment is stored on that row without touching the maps. Apply later turns the rows'
 * pending changes into edits of the two maps, writes sensitivity and Y inversion, and saves the
 * behavior and both maps as XML through ConfigurationManager.
 */
using Rewired;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ControlMenuManager : MonoBehaviour
{
    public Transform ControlAssignContainer;

    public GameObject ControlAssignPrefab;

    public GameObject InputListenerPrompt;

    public Text ListenerCountDown;

    /// <summary>
    /// True while a capture is running; rows check it and refuse to start a second capture.
    /// </summary>
    public bool ListeningForMapping;

    private List<InputAction> _actions;

    /// <summary>
    /// Row pool kept across Load calls; entries beyond the current number of assignable actions are
    /// hidden, not destroyed.
    /// </summary>
    private List<OptionsControlAssigner> _assigners;

    /// <summary>
    /// Row that receives the next captured key or button; set by StartListeningForNewMapping.
    /// </summary>
    private OptionsControlAssigner _currentAssigner;

    private Player _currentControlPlayer;

    private InputBehavior _currentInputBehavior;

    private KeyboardMap _keyboardMap;

    private MouseMap _mouseMap;

    public SimpleSliderSync MouseSensitivitySlider;

    public CustomToggle InvertYToggle;

    /// <summary>
    /// Seconds left in the current capture, counted down by Update.
    /// </summary>
    private float _promptTime;

    /// <summary>
    /// Set by any control change; Apply does nothing while it is false.
    /// </summary>
    private bool _isDirty;

    private void Start()
    {
        // Slider and toggle changes only mark the menu dirty; Apply reads their values again.
        MouseSensitivitySlider.OnValueChanged.AddListener(new UnityEngine.Events.UnityAction(SetDirty));

        InvertYToggle.onValueChanged.AddListener((x) =>
        {
            SetDirty();
        });
    }

    /// <summary>
    /// Must run before Load, since Load iterates _actions; OptionsMenu calls it when the window
    /// opens.
    /// </summary>
    public void Init()
    {
        _actions = ReInput.mapping.Actions.ToList<InputAction>();
        this.Load();
        // Cleared after Load because Load writes the slider and the toggle. Setting the toggle's
        // isOn raises onValueChanged, which would otherwise count freshly loaded values as a user
        // change.
        this._isDirty = false;
    }

    private void Load()
    {
        if (_assigners == null)
        {
            _assigners = new List<OptionsControlAssigner>();
        }
            
        _currentControlPlayer = Singleton<GameManager>.Instance.CurrentPlayerInput;
        // Takes the first keyboard map and the first mouse map from the player's save data; the
        // row edits and the saving in Apply work on these two maps.
        KeyboardMapSaveData controllerMapSaveData = _currentControlPlayer.GetSaveData(true).keyboardMapSaveData[0];
                
        _keyboardMap = (KeyboardMap)controllerMapSaveData.keyboardMap;
        _mouseMap = _currentControlPlayer.GetSaveData(true).mouseMapSaveData[0].GetMap<MouseMap>();
        _currentInputBehavior = ReInput.mapping.GetInputBehavior(0, 0);
        
        // The slider shows sqrt(sensitivity * 900), the inverse of the formula in Apply; a
        // sensitivity of 1 shows as 30 and 0.25 shows as 15.
        this.MouseSensitivitySlider.Value = Mathf.Sqrt(this._currentInputBehavior.mouseXYAxisSensitivity * 900f);
        this.InvertYToggle.isOn = this.GetYInversion();

        var j = 0;
        // j counts only the actions that get a row, so row j belongs to the j-th assignable button
        // action rather than to index i.
        for (int i = 0; i < _actions.Count; i++)
        {
            InputAction inputAction = _actions[i];
            if (inputAction == null)
            {
                Debug.LogError("Action was null!");
                // A null action stops the whole Load at this point, so later rows are neither
                // filled nor hidden.
                return;
            }
            // Only user-assignable button actions get a row; every other action type is skipped.
            if (inputAction.type == InputActionType.Button && inputAction.userAssignable)
            {
                OptionsControlAssigner option;
                // A new row is instantiated only once the pool is used up; otherwise the existing
                // row j is reused.
                if (j >= _assigners.Count)
                {
                    var obj = GameObject.Instantiate(ControlAssignPrefab);
                    obj.transform.SetParent(ControlAssignContainer);
                    option = obj.GetComponent<OptionsControlAssigner>();

                    //Add the new list entry
                    _assigners.Add(option);
                }
                option = _assigners[j];

                //Enable the list entry
                option.gameObject.SetActive(true);
                option.Manager = this;
                // Map is the map that already binds this action, with the keyboard checked first,
                // or null when neither binds it.
                option.Map = FindMap(inputAction.id);
                j += 1;

                // SetData also looks up the existing binding and clears the pending state, so a
                // reused row starts clean.
                option.SetData(inputAction.descriptiveName, inputAction);

            }
           
        }

        //Disable extra list entries
        for(int i = j; i < _assigners.Count; i++)
        {
            _assigners[i].gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (ListeningForMapping)
        {
            // The prompt stays visible while capturing and is hidden in the else branch.
            InputListenerPrompt.SetActive(true);
            _promptTime -= Time.deltaTime;

            // The countdown shows the seconds rounded up: 4.2 left displays 5, and 0.3 displays 1.
            ListenerCountDown.text = Mathf.CeilToInt(_promptTime).ToString();

            // A successful poll turns the pressed keyboard key into a pending assignment for the
            // current row.
            ControllerPollingInfo controllerPollingInfo = Singleton<GameManager>.Instance.CurrentPlayerInput.controllers.Keyboard.PollForFirstKey();
            if (controllerPollingInfo.success)
            {
                ElementAssignment elementAssignment;
                if (_currentAssigner.ActionElementMap == null)
                {
                    elementAssignment = new ElementAssignment(
                        ControllerType.Keyboard,
                        ControllerElementType.Button,
                        controllerPollingInfo.elementIdentifierId,
                        AxisRange.Full,
                        controllerPollingInfo.keyboardKey,
                        ModifierKeyFlags.None,
                        _currentAssigner.Action,
                        Pole.Positive,
                        false);
                }
                else
                {
                    elementAssignment = new ElementAssignment(
                        ControllerType.Keyboard,
                        ControllerElementType.Button,
                        controllerPollingInfo.elementIdentifierId,
                        AxisRange.Full,
                        controllerPollingInfo.keyboardKey,
                        ModifierKeyFlags.None,
                        _currentAssigner.Action,
                        Pole.Positive,
                        false,
                        _currentAssigner.ActionElementMap.id);
                }
                // Override is the element name the row shows until Apply; MapOverride is the map
                // that Apply writes the new binding into.
                _currentAssigner.Override = controllerPollingInfo.elementIdentifierName;
                _currentAssigner.MapOverride = _keyboardMap;
                elementAssignment.elementMapId = _keyboardMap.id;
                // Only records the assignment on the row; the keyboard map itself changes in
                // Apply.
                StopListeningForNewMapping(elementAssignment);

                this.SetDirty();

            }
            // The mouse poll runs in the same frame even after a key was captured, and a mouse
            // button found here replaces the row's pending keyboard assignment.
            controllerPollingInfo = Singleton<GameManager>.Instance.CurrentPlayerInput.controllers.Mouse.PollForFirstButton();
            if (controllerPollingInfo.success)
            {
                ElementAssignment elementAssignment;
                
                if (_currentAssigner.ActionElementMap == null)
                {
                    elementAssignment = new ElementAssignment(
                        ControllerType.Mouse,
                        ControllerElementType.Button,
                        controllerPollingInfo.elementIdentifierId,
                        AxisRange.Full,
                        controllerPollingInfo.keyboardKey,
                        ModifierKeyFlags.None,
                        _currentAssigner.Action,
                        Pole.Positive,
                        false);
                }
                else
                {
                    elementAssignment = new ElementAssignment(
                        ControllerType.Mouse,
                        ControllerElementType.Button,
                        controllerPollingInfo.elementIdentifierId,
                        AxisRange.Full,
                        controllerPollingInfo.keyboardKey,
                        ModifierKeyFlags.None,
                        _currentAssigner.Action,
                        Pole.Positive,
                        false,
                        _currentAssigner.ActionElementMap.id);
                }
                _currentAssigner.Override = controllerPollingInfo.elementIdentifierName;
                // Mouse captures target the mouse map, so on Apply a row's binding can move from
                // one device to the other.
                _currentAssigner.MapOverride = _mouseMap;
                    
                    
                    
                elementAssignment.elementMapId = _mouseMap.id;
                StopListeningForNewMapping(elementAssignment);

                this.SetDirty();

            }
            // On timeout the capture ends through the overload that records nothing, so the row
            // keeps its previous state.
            if (this._promptTime < 0f)
            {
                StopListeningForNewMapping();
            }
        }
        else
        {
            InputListenerPrompt.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the keyboard map if it has any binding for the action, otherwise the mouse map,
    /// otherwise null; the keyboard wins when both bind it.
    /// </summary>
    private ControllerMap FindMap(int id)
    {
        if(_keyboardMap.GetFirstElementMapWithAction(id) != null)
        {
            return _keyboardMap;
        }
        if(_mouseMap.GetFirstElementMapWithAction(id) != null)
        {
            return _mouseMap;
        }
        return null;
    }

    public void StartListeningForNewMapping(OptionsControlAssigner optionsControlAssigner)
    {
        ListeningForMapping = true;
        _currentAssigner = optionsControlAssigner;
        // Each capture gets five seconds, and Update ends it once the time drops below zero.
        _promptTime = 5f;
    }

    public void StopListeningForNewMapping(ElementAssignment result)
    {
        // Marks the row as changed and stores the assignment for Apply to use.
        _currentAssigner.HasUnappliedChange = true;
        _currentAssigner.ReplaceAction = result;
        StopListeningForNewMapping();
    }

    public void StopListeningForNewMapping()
    {
        ListeningForMapping = false;
    }

    /// <summary>
    /// Deletes the three saved configuration entries and reloads Rewired's default keyboard and
    /// mouse maps. It then re-enables all maps, clears the mapping query and rebuilds the rows from
    /// the defaults.
    /// </summary>
    public void ResetControls()
    {
        ConfigurationManager.DeleteKey("HWConfig_InputBehaviour");
        ConfigurationManager.DeleteKey("HWConfig_KeyboardMapping");
        ConfigurationManager.DeleteKey("HWConfig_MouseMapping");
        Singleton<GameManager>.Instance.CurrentPlayerInput.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
        Singleton<GameManager>.Instance.CurrentPlayerInput.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
        _currentControlPlayer.controllers.maps.SetAllMapsEnabled(true);
        Singleton<OptionsManager>.Instance.ControlMappingQuery.Clear(string.Empty);
        // Load re-reads the player's save data, so the rows, the slider and the toggle now show
        // the default bindings.
        this.Load();
    }

    public void SetDirty()
    {
        _isDirty = true;
    }

    public void Apply()
    {
        // Without an earlier SetDirty call, no row, slider or toggle change is written or saved.
        if (!_isDirty) { return; }
        _isDirty = false;

        ElementAssignment? elementAssignment2;

        foreach (var elem in _assigners)
        {
            if (elem.HasUnappliedChange)
            {
                elem.HasUnappliedChange = false;
                // ClearMapping leaves ReplaceAction and MapOverride null. A cleared row therefore
                // falls to the else branch, which deletes its old binding, found by
                // ElementMappingID, from both maps; a row with no binding (-1) has nothing to
                // delete.
                ElementAssignment? Replaceaction = elem.ReplaceAction;
                // A capture sets both ReplaceAction and MapOverride. The old binding is removed
                // from the map that held it, and the new assignment is written into the captured
                // device's map, which then becomes the row's Map.
                if ((Replaceaction != null) && (elem.MapOverride != null))
                {
                    elementAssignment2 = elem.ReplaceAction;
                    elem.Map?.DeleteElementMap(elem.ElementMappingID);
                    if(elem.MapOverride != null)
                    {
                        elem.MapOverride.ReplaceOrCreateElementMap(elementAssignment2.Value);
                        elem.Map = elem.MapOverride;
                    }
                }
                else if (elem.ElementMappingID >= 0)
                {
                    //Backup deletion, just in case
                    _keyboardMap.DeleteElementMap(elem.ElementMappingID);
                    _mouseMap.DeleteElementMap(elem.ElementMappingID);
                }
            }
            // Every row drops its action and binding here; SetData in Load fills them in again the
            // next time the menu opens.
            elem.Reset();
        }
        // This is the inverse of the mapping in Load: a slider value of 15 stores 225 / 900 =
        // 0.25.
        this._currentInputBehavior.mouseXYAxisSensitivity = Mathf.Pow(this.MouseSensitivitySlider.Value, 2f) / 900f;
        this.SetYInversion(this.InvertYToggle.isOn);
        // The behavior and both maps are saved as XML strings under fixed configuration keys, the
        // same keys that ResetControls deletes.
        string text = this._currentInputBehavior.ToXmlString();
        ConfigurationManager.SetString("HWConfig_InputBehaviour", text);
        this._currentInputBehavior.ImportXmlString(text);
        text = this._keyboardMap.ToXmlString();
        ConfigurationManager.SetString("HWConfig_KeyboardMapping", text);
        text = this._mouseMap.ToXmlString();
        ConfigurationManager.SetString("HWConfig_MouseMapping", text);
    }

    /// <summary>
    /// Reads invert from the first mouse binding whose action id is 30; returns false when no such
    /// binding exists.
    /// </summary>
    private bool GetYInversion()
    {
        IEnumerable<ActionElementMap> allMaps = this._mouseMap.AllMaps;
        foreach (ActionElementMap actionElementMap in allMaps)
        {
            if (actionElementMap.actionId == 30)
            {
                return actionElementMap.invert;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets invert on every mouse binding with action id 30, not only on the first one.
    /// </summary>
    private void SetYInversion(bool b)
    {
        IEnumerable<ActionElementMap> allMaps = this._mouseMap.AllMaps;
        foreach (ActionElementMap actionElementMap in allMaps)
        {
            if (actionElementMap.actionId == 30)
            {
                actionElementMap.invert = b;
            }
        }
    }

}
