/*
 * Interaction window for machines exposing IFuelInventoryMachine. OnTargetSet resets the slot and
 * bar counters and lets the machine build the interface through the chaining AddBar, AddFuelSlot,
 * AddCoolantSlot and SetToggleVerbs calls. Each Add call reuses a pooled object or instantiates
 * one from its prefab. Afterwards, pooled objects beyond the counts are hidden and the remaining
 * storage slots are laid out. While a machine is set, Update keeps the title and power-button text
 * localized. Ending the interaction clears the machine's Invalidated handlers and its bars.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GenericFuelMachineWindow : InteractionWindowBase<GenericFuelMachineWindow>
{
    /// <summary>
    /// Set in OnTargetSet and cleared in OnInteractionEnded; Update touches the labels only while
    /// it is set.
    /// </summary>
    private IFuelInventoryMachine _machine;
    
    public GameObject ItemSlotPrefab;
    private List<ItemSlot> _storageSlots;
    
    public GameObject FuelSlotPrefab;
    private List<ItemSlot> _fuelSlots;
    /// <summary>
    /// Number of pooled fuel slots used by the current machine; entries at or past this index are
    /// hidden after BuildInterface.
    /// </summary>
    private int _fuelSlotCount;
    
    public GameObject CoolantSlotPrefab;
    private List<ItemSlot> _coolantSlots;
    private int _coolantSlotCount;

    public Transform SlotContainer;

    public Button TogglePowerButton;

    private Text _togglePowerButtonText;

    /// <summary>
    /// Power-button labels; SetToggleVerbs replaces them and UpdateToggle recalculates whichever
    /// one reports itself invalid.
    /// </summary>
    private LocalizedTerm _onVerb;
    private LocalizedTerm _offVerb;

    public Transform ItemSlotContainer;
    public Text WindowText;

    private LocalizedTerm _windowLabel;

    public Transform BarContainer;
    public GameObject MachineDisplayBarPrefab;

    private List<MachineDisplayBar> _bars;
    /// <summary>
    /// Number of pooled display bars used by the current machine; AddBar advances it.
    /// </summary>
    private int _barCount;

    public override string WindowName
    {
        get { return "GenericFuelMachineWindow"; }
    }
    
    protected override void Initialise()
    {
        _storageSlots = new List<ItemSlot>();

        _togglePowerButtonText = TogglePowerButton.GetComponentInChildren<Text>();
        _bars = new List<MachineDisplayBar>();
        _fuelSlots = new List<ItemSlot>();
        _coolantSlots = new List<ItemSlot>();
        
        _onVerb = new LocalizedTerm("Machines/Machine Actions/Turn On");
        _offVerb = new LocalizedTerm("Machines/Machine Actions/Turn Off");
        _windowLabel = new LocalizedTerm("Machines/Machine");
    }

    public void Update()
    {
        if (_machine != null)
        {
            UpdateWindowTitle();

            UpdateToggle();
        }
    }

    /// <summary>
    /// Recalculates and rewrites the title only when the term reports itself invalid, so frames
    /// with a steady term do no work.
    /// </summary>
    private void UpdateWindowTitle()
    {
        if (!_windowLabel.Valid)
        {
            _windowLabel.Recalculate();
            
            WindowText.text = _windowLabel.String.ToUpper();
        }
    }

    private void UpdateToggle()
    {
        // The label names the action the button performs: the on verb while unpowered and the off
        // verb while powered.
        if (!_machine.GetPowered())
        {
            if (!_onVerb.Valid)
            {
                _onVerb.Recalculate();
            }
            
            _togglePowerButtonText.text = _onVerb.String.ToUpper();
        }
        else
        {
            if (!_offVerb.Valid)
            {
                _offVerb.Recalculate();
            }
            
            _togglePowerButtonText.text = _offVerb.String.ToUpper();
        }
    }

    protected override void OnInteractionEnded()
    {
        if (_machine != null)
        {
            // Assigning null drops every handler on the machine's Invalidated delegate, not only
            // this window's.
            _machine.Invalidated = null;
            
            for (int index = 0; index < _bars.Count; index++)
            {
                MachineDisplayBar machineDisplayBar = _bars[index];
                machineDisplayBar.Clear();
            }
        }

        _machine = null;
    }

    public override void OnTargetSet(GameObject target)
    {
        // Counters are reset before BuildInterface so that the Add methods fill each pool from
        // index 0.
        _coolantSlotCount = 0;
        _fuelSlotCount = 0;
        _barCount = 0;

        var machine = target.GetComponentByInterface<IFuelInventoryMachine>();
        
        machine.Invalidated += Invalidated;
        
        _machine = machine;

        // The machine supplies its own title key, and the new term replaces any earlier one.
        _windowLabel = new LocalizedTerm(_machine.WindowTitleKey);
        WindowText.text = _windowLabel.String.ToUpper();

        // The machine calls back into the Add methods and SetToggleVerbs here, which advances the
        // counters used by the loops below.
        _machine.BuildInterface(this);

        // Hides pooled objects the new machine did not request; e.g. with 3 bars pooled and 2
        // added, bar index 2 is hidden.
        for (int index = _barCount; index < _bars.Count; index++)
        {
            _bars[index].gameObject.SetActive(false);
        }

        for (int index = _coolantSlotCount; index < _coolantSlots.Count; index++)
        {
            _coolantSlots[index].gameObject.SetActive(false);
        }

        for (int index = _fuelSlotCount; index < _fuelSlots.Count; index++)
        {
            _fuelSlots[index].gameObject.SetActive(false);
        }

        // Storage slots start after the fuel and coolant slots and run up to capacity, each at the
        // pool index one below its slot number; e.g. 1 fuel slot and a capacity of 4 give slot
        // numbers 1–3 in pool entries 0–2.
        for (int index = _fuelSlotCount + _coolantSlotCount; index < TargetStorage.Capacity; index++)
        {
            if (_storageSlots.Count <= index - 1)
            {
                GameObject slot = Instantiate(ItemSlotPrefab);
                slot.transform.SetParent(ItemSlotContainer);

                ItemSlot itemSlot = slot.GetComponent<ItemSlot>();

                _storageSlots.Add(itemSlot);
            }

            _storageSlots[index - 1].gameObject.SetActive(true);
            _storageSlots[index - 1].SetStorage(TargetStorage);
            _storageSlots[index - 1].SetSlotNumber(index);
            _storageSlots[index - 1].Refresh();
        }

        // Hides pool entries from capacity-1 onward; e.g. a capacity of 4 hides entry 3 and
        // beyond.
        for (int index = TargetStorage.Capacity - 1; index < _storageSlots.Count; index++)
        {
            _storageSlots[index].gameObject.SetActive(false);
        }
        
        // The storage is refreshed and the machine initialised only after every slot has been
        // bound.
        TargetStorage.Invalidate(false);
        _machine.Initialize();
        Invalidated();
    }

    /// <summary>
    /// Resets the labels and counters and hides every pooled storage slot, bar, coolant slot and
    /// fuel slot.
    /// </summary>
    public void Clear()
    {
        _onVerb.Term = "Machines/Machine Actions/Turn On";
        _offVerb = new LocalizedTerm("Machines/Machine Actions/Turn Off");
        
        _windowLabel = new LocalizedTerm("Machines/Machine");
        
        _coolantSlotCount = 0;
        _fuelSlotCount = 0;
        _barCount = 0;
        
        for (int index = 0; index < _storageSlots.Count; index++)
        {
            if (_storageSlots[index].gameObject.activeInHierarchy)
            {
                _storageSlots[index].gameObject.SetActive(false);
            }
        }

        for (int index = 0; index < _bars.Count; index++)
        {
            _bars[index].Clear();
            
            if (_bars[index].gameObject.activeInHierarchy)
            {
                _bars[index].gameObject.SetActive(false);
            }
        }

        for (int index = 0; index < _coolantSlots.Count; index++)
        {
            if (_coolantSlots[index].gameObject.activeInHierarchy)
            {
                _coolantSlots[index].gameObject.SetActive(false);
            }
        }

        for (int index = 0; index < _fuelSlots.Count; index++)
        {
            if (_fuelSlots[index].gameObject.activeInHierarchy)
            {
                _fuelSlots[index].gameObject.SetActive(false);
            }
        }
    }

    private void Invalidated()
    {
    }

    public void TogglePower()
    {
        _machine.SetPoweredClient(!_machine.GetPowered());

        Invalidated();
    }

    /// <summary>
    /// Reuses the next pooled display bar, or instantiates one when the pool is exhausted, binds
    /// the bar data and advances _barCount. It returns this so that calls can chain.
    /// </summary>
    public GenericFuelMachineWindow AddBar(MachineBar bar)
    {
        if (_barCount >= _bars.Count)
        {
            GameObject barPrefab = Instantiate(MachineDisplayBarPrefab);
            barPrefab.transform.SetParent(BarContainer);

            _bars.Add(barPrefab.GetComponent<MachineDisplayBar>());
        }

        MachineDisplayBar machineDisplayBar = _bars[_barCount];
        machineDisplayBar.gameObject.SetActive(true);
        machineDisplayBar.SetData(bar);

        _barCount++;

        return this;
    }

    /// <summary>
    /// Binds the next fuel slot object to TargetStorage at slotIndex, using the same pooling and
    /// chaining as AddBar; it relies on TargetStorage having been set by OnOpen.
    /// </summary>
    public GenericFuelMachineWindow AddFuelSlot(int slotIndex = 0)
    {
        if (_fuelSlotCount >= _fuelSlots.Count)
        {
            GameObject itemSlot = Instantiate(FuelSlotPrefab);
            itemSlot.transform.SetParent(SlotContainer);
            
            _fuelSlots.Add(itemSlot.GetComponent<ItemSlot>());
        }

        ItemSlot item = _fuelSlots[_fuelSlotCount];
        item.gameObject.SetActive(true);
        item.SetStorage(TargetStorage);
        item.SetSlotNumber(slotIndex);

        _fuelSlotCount++;

        return this;
    }

    /// <summary>
    /// Coolant counterpart of AddFuelSlot; it places its objects in the same SlotContainer.
    /// </summary>
    public GenericFuelMachineWindow AddCoolantSlot(int slotIndex = 0)
    {
        if (_coolantSlotCount >= _coolantSlots.Count)
        {
            GameObject itemSlot = Instantiate(CoolantSlotPrefab);
            itemSlot.transform.SetParent(SlotContainer);

            _coolantSlots.Add(itemSlot.GetComponent<ItemSlot>());
        }

        ItemSlot item = _coolantSlots[_coolantSlotCount];
        item.gameObject.SetActive(true);
        item.SetStorage(TargetStorage);
        item.SetSlotNumber(slotIndex);

        _coolantSlotCount++;

        return this;
    }

    /// <summary>
    /// Replaces both power-button labels; UpdateToggle recalculates the shown one on a later frame
    /// if it reports itself invalid.
    /// </summary>
    public GenericFuelMachineWindow SetToggleVerbs(string onVerbKey, string offVerbKey)
    {
        _onVerb = new LocalizedTerm(onVerbKey);
        _offVerb = new LocalizedTerm(offVerbKey);

        return this;
    }
}
