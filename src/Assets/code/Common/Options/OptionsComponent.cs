/*
 * Base for option widgets that are bound to one field of the options menu's pending
 * OptionsConfiguration. GroupName names a public field of OptionsConfiguration, and VariableName
 * names a public field inside that group; GetVar and SetVar reach them by reflection. Init runs
 * once, guarded by _isInit, which subclasses set themselves. Every enable refreshes the widget
 * from the config through UpdateValueFromConfig.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public abstract class OptionsComponent : MonoBehaviour
{

    public string GroupName;
    public string VariableName;

    protected OptionsMenu _optionsMenu;
    protected bool _isInit;

    protected abstract void Init();
    public abstract void UpdateValueFromConfig();

    void Awake()
    {
        // The menu is looked up among the ancestors, so the widget must sit under an OptionsMenu.
        _optionsMenu = transform.GetComponentInAncestors<OptionsMenu>();
    }

    void Start()
    {
        if(!_isInit) { Init(); }
    }

    /// <summary>
    /// Unity runs OnEnable before Start, so Init usually runs here; Start only covers a widget that
    /// is still uninitialised at that point.
    /// </summary>
    private void OnEnable()
    {
        if(!_isInit)
        {
            Init();
        }
        UpdateValueFromConfig();
    }

    /// <summary>
    /// Returns the boxed field value, or null after logging when the group or variable name matches
    /// no field.
    /// </summary>
    protected object GetVar()
    {
        var fields = typeof(OptionsConfiguration).GetFields();

        OptionsConfiguration config = _optionsMenu.GetConfig();

        foreach (var elem in fields)
        {
            if(elem.Name == GroupName)
            {
                var subclass = elem.FieldType;
                fields = subclass.GetFields();
                object container = elem.GetValue(config);

                foreach (var subelem in fields)
                {
                    if(subelem.Name == VariableName)
                    {
                        return subelem.GetValue(container);
                    }
                }

                Debug.Log("Could not find settings variable " + VariableName + " in group " + GroupName);
                return null;
            }
            
        }
        Debug.Log("Could not find settings container " + GroupName);
        return null;
    }

    protected void SetVar(object val)
    {
        var fields = typeof(OptionsConfiguration).GetFields();

        // Held as ValueType so the configuration struct is boxed once. The reflection writes below
        // change that box, which is then unboxed and passed to SetConfig.
        ValueType config = _optionsMenu.GetConfig();

        foreach (var elem in fields)
        {
            if (elem.Name == GroupName)
            {
                var subclass = elem.FieldType;
                fields = subclass.GetFields();
                object container = elem.GetValue(config);

                foreach (var subelem in fields)
                {
                    if (subelem.Name == VariableName)
                    {
                        subelem.SetValue(container, val);

                        // The group is written back into the configuration, so the change persists
                        // even when the group is itself a struct and GetValue returned a copy.
                        elem.SetValue(config, container);

                        _optionsMenu.SetConfig((OptionsConfiguration)config);
                        return;
                    }
                }

                Debug.Log("Could not find settings variable " + VariableName + " in group " + GroupName);
                return;
            }

        }
        Debug.Log("Could not find settings container " + GroupName);
        return;
    }

}
