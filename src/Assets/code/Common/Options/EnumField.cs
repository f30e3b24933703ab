/*
 * Steps an integer index through a list of labels using increment and decrement buttons. It shows
 * the translated label and hides the button at either end of the list. Button steps raise
 * OnValueChanged, but setting Value directly does not, which lets option components push config
 * values in without writing them back.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EnumField : MonoBehaviour
{

    public Text Output;
    public Button IncrementButton;
    public Button DecrementButton;
    
    public string[] Enum;

    EnumFieldUpdateEvent _onValueChanged;

    /// <summary>
    /// Created on first access, so another component's Init can add listeners even before this
    /// object's Awake has run.
    /// </summary>
    public EnumFieldUpdateEvent OnValueChanged
    { 
        get
        {
            if(this._onValueChanged == null)
            {
                this._onValueChanged = new EnumFieldUpdateEvent();
            }
            return this._onValueChanged;
        }
        set
        {
            this._onValueChanged = value;
        }
    }
    /// <summary>
    /// Not range-checked; Update blanks the label when the index falls outside the labels.
    /// </summary>
    public int Value
    {
        get;
        set;
    }

    private void Awake()
    {
        DecrementButton.onClick.AddListener(Decrement);
        IncrementButton.onClick.AddListener(Increment);

        // Hook for subclasses such as ScreenResEnumField, which fill Enum when the field wakes.
        Init();
    }

    protected virtual void Init()
    { }
 
    void Increment()
    {
        // Stops at the last label and fires the event only when the index actually moved.
        if(this.Value < Enum.Length-1)
        {
            this.Value++;
            OnValueChanged.Invoke(Value);
        }
    }

    void Decrement()
    {
        if(this.Value > 0)
        {
            this.Value--;
            OnValueChanged.Invoke(Value);
        }
    }

    void UpdateButtons()
    {
        // With 3 labels, index 0 hides decrement, index 2 hides increment, and index 1 shows both.
        if (this.Value < 1)
        {
            DecrementButton.GetComponent<Image>().gameObject.SetActive(false);
        } else
        {
            DecrementButton.GetComponent<Image>().gameObject.SetActive(true);
        }
        if (this.Value > Enum.Length-2)
        {
            IncrementButton.GetComponent<Image>().gameObject.SetActive(false);
        }
        else
        {
            IncrementButton.GetComponent<Image>().gameObject.SetActive(true);
        }
    }
        
    protected virtual void Update()
    {
        if (Enum.Length == 0 || Value < 0 || Value > Enum.Length-1)
        {
            this.Output.text = string.Empty;
            return;
        }
        Output.text = LocalizationUtilities.TryTranslation(Enum[Value]);
        UpdateButtons();
    }
    
    [Serializable]
    public struct EnumFieldStringIntMapping
    {
        public string Label;
        public int Value;
    }

}
