/*
 * One row of the key-binding list. It shows an action's translated name and its current or pending
 * input element, starts a capture on a left click and clears the binding on a right click. The row
 * only records changes in its public fields (ReplaceAction, MapOverride, Override and
 * HasUnappliedChange); ControlMenuManager.Apply reads them, edits the Rewired maps and then calls
 * Reset.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class OptionsControlAssigner : MonoBehaviour
{
        public int Action;

        /// <summary>
        /// The binding currently shown; Update may fill it lazily from Map.
        /// </summary>
        public ActionElementMap ActionElementMap;

        public ControllerMap Map;

        /// <summary>
        /// The map that the pending ReplaceAction is written into on Apply.
        /// </summary>
        public ControllerMap MapOverride;

        /// <summary>
        /// Id of the binding that existed when SetData ran, or -1 when there was none; Apply
        /// deletes by this id.
        /// </summary>
        public int ElementMappingID;

        public bool HasUnappliedChange;

        public string DescriptiveName;

        public ControlMenuManager Manager;

        /// <summary>
        /// The element name shown while a captured change is pending.
        /// </summary>
        public string Override;

        public ElementAssignment? ReplaceAction;

        OptionsAssignerButton _button;
        Text _buttonText;
        Text _text;


    void Start()
    {
        _text = GetComponentInChildren<Text>();

        _button = GetComponentInChildren<OptionsAssignerButton>();
        _buttonText = _button.GetComponentInChildren<Text>();
        _button.OnLeftClick.AddListener(ListenForNewMapping);
        _button.OnRightClick.AddListener(ClearMapping);
    }

    private void ClearMapping()
    {
        // Leaves ReplaceAction and MapOverride null, which makes Apply delete the old binding
        // instead of writing a new one.
        this.HasUnappliedChange = true;
        this.ActionElementMap = null;
        this.ReplaceAction = null;
        this.Override = null;
        this.Map = null;
        this.MapOverride = null;
        this.Manager.SetDirty();
    }

    public void SetData(string descriptiveName, InputAction action)
        {
            this.DescriptiveName = descriptiveName;
            this.Action = action.id;
            
        // The existing binding is looked up by action name through ControlMappingQuery.
        this.ActionElementMap = Singleton<OptionsManager>.Instance.ControlMappingQuery.GetMappingAction(action.name);
            if (ActionElementMap != null)
            {
                this.ElementMappingID = ActionElementMap.id;
            }
            else
            {
                this.ElementMappingID = -1;
            }

            this.HasUnappliedChange = false;
            this.Override = null;
            this.gameObject.name = string.Format("ControlAssigner {0}", action.descriptiveName);
        }

        private void Update()
        {
        this._text.text = LocalizationUtilities.TryTranslation(
            string.Format(
                "UI/Actions/{0}",
                this.DescriptiveName)
                ).ToUpper();

        // When no binding is held but Map is set, the first binding for the action is looked up
        // again in Map.
        if(this.ActionElementMap == null && this.Map != null)
        {
            this.ActionElementMap = this.Map.GetFirstElementMapWithAction(this.Action);
        }
        // With no pending override and no bound element, the button shows "-".
        if (this.Override == null)
        {
            if(this.ActionElementMap == null || string.IsNullOrEmpty(this.ActionElementMap.elementIdentifierName))
            {
                this._buttonText.text = "-";
                return;
            }
        }
        string translatedText;
        string elementIdentifierName;
        if (!this.HasUnappliedChange)
        {
            elementIdentifierName = this.ActionElementMap.elementIdentifierName;
        }
        else
        {
            elementIdentifierName = this.Override;
        }
        
        // Element names are translated under "UI/InputElements/"; when no translation exists, the
        // raw name is shown.
        string term = string.Format("UI/InputElements/{0}", elementIdentifierName);
        if (!I2.Loc.LocalizationManager.TryGetTermTranslation(term, out translatedText, false))
        {
            translatedText = elementIdentifierName;
        }
        this._buttonText.text = translatedText;
    }

        

        public void ListenForNewMapping()
        {
            // Ignores clicks while any row is capturing.
            if (this.Manager.ListeningForMapping)
            {
                return;
            }
            this.Manager.StartListeningForNewMapping(this);
        }

        /// <summary>
        /// Leaves the row with Action -1 and no binding until SetData runs again on the next Load.
        /// </summary>
        public void Reset()
        {
            this.Action = -1;
            this.ActionElementMap = null;
            this.ReplaceAction = null;
        }

}
