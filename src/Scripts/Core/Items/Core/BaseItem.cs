/*
 * Base for item definitions, configured through chained setters that each return the concrete item
 * type, so one expression can build a definition. Init sets the defaults: a stack size of 1, a
 * "WorldItem" ground prefab and six tooltip panels, which the setters then change. The class also
 * creates, reads and clears the equipped state objects an item keeps on an EquippedHandlerBase,
 * either one for the held item or one per gear slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// TLeafClass must be the concrete item class itself, since the setters cast this to it.
    /// TEquippedState needs a parameterless constructor for the Create methods.
    /// </summary>
    public abstract class BaseItem<TLeafClass, TEquippedState> where TLeafClass : BaseItem<TLeafClass, TEquippedState>, IItem where TEquippedState : new()
    {
        /// <summary>
        /// Upper bound enforced by StackSize; larger requests are clamped with a warning.
        /// </summary>
        private const int MAXIMUM_STACK_SIZE = 255;

        public List<EntityStatResourceTransition> ResourceTransitions { get; set; }
        public List<EntityStatEventTransition> EventTransitions { get; set; }

        private List<EToolTipPanel> _tooltipPanels;
        public ForceUnequipDelegate ForceUnequipEvent { get; set; }

        public int ItemId
        {
            get;
            set;
        }

        protected EItemRarity Rarity;
        protected string NameKey;
        protected string DescriptiveCategoryKey;
        public int MaxStackSize { get; private set; }

        private HashSet<ESlotType> _slotTypes;

        protected string IconName;
        protected string GroundPrefabName;

        private float _weight = 1;

        private string _descriptionTag;

        public bool WillDropOnDeath { get; private set; }

        public BaseItem(int itemId, string nameKey, string iconName)
        {
            // Init runs first so the values set below replace its defaults.
            Init();
            ItemId = itemId;
            NameKey = nameKey;
            IconName = iconName;
            WillDropOnDeath = false;
        }

        protected BaseItem()
        {
            // Leaves ItemId at 0 and the name and icon unset.
            Init();
        }

        private void Init()
        {
            MaxStackSize = 1;

            ResourceTransitions = new List<EntityStatResourceTransition>();
            EventTransitions = new List<EntityStatEventTransition>();

            _slotTypes = new HashSet<ESlotType>();

            DescriptiveCategoryKey = "Items/Categories/Item";

            GroundPrefabName = "WorldItem";

            _tooltipPanels = new List<EToolTipPanel>();

            // Default tooltip layout returned by GetToolTipLayout; ClearPanels, AddTooltipPanel
            // and RemoveTooltipPanel change it.
            _tooltipPanels.Add(EToolTipPanel.Icon);
            _tooltipPanels.Add(EToolTipPanel.Title);
            _tooltipPanels.Add(EToolTipPanel.GenericMain);
            _tooltipPanels.Add(EToolTipPanel.Modifiers);
            _tooltipPanels.Add(EToolTipPanel.TransitionsPanel);
            _tooltipPanels.Add(EToolTipPanel.DescriptionPanel);
        }

        public virtual bool IsUnique()
        {
            return true;
        }

        public virtual bool StacksWith(IItem item)
        {
            // By default, stacking depends only on a matching ItemId.
            return (item.ItemId == ItemId);
        }

        public virtual string GetNameKey()
        {
            return GetType().Name;
        }

        public virtual string GetIconName()
        {
            return GetType().Name;
        }

        public string GetDescriptionTag()
        {
            return _descriptionTag;
        }

        public TLeafClass SetDescriptionTag(string descriptionTag)
        {
            _descriptionTag = descriptionTag;
            return (TLeafClass)this;
        }

        public virtual EItemRarity GetItemRarity()
        {
            return Rarity;
        }

        public virtual EEquipType GetEquipType()
        {
            return EEquipType.None;
        }

        public virtual string GetEffectsString()
        {
            return String.Empty;
        }

        public TLeafClass WorldItemPrefab(string prefabName)
        {
            GroundPrefabName = prefabName;
            return (TLeafClass)this;
        }

        public virtual string GetDescriptiveCategoryTag()
        {
            return DescriptiveCategoryKey;
        }

        #region EquippedState

        public TEquippedState EquippedState(EquippedHandlerBase player)
        {
            // The handler holds one untyped state object, cast back here to this item's state
            // type.
            return (TEquippedState) player.EquippedState;
        }

        protected TEquippedState CreateEquippedState(EquippedHandlerBase player)
        {
            // Replaces whatever state the handler held with a fresh instance.
            player.EquippedState = new TEquippedState();
            return (TEquippedState) player.EquippedState;
        }

        protected void DestroyEquippedState(EquippedHandlerBase player)
        {
            player.EquippedState = null;
        }

        public TEquippedState EquippedGearState(EquippedHandlerBase player, int slotNumber)
        {
            // Same scheme per gear slot, indexed by slotNumber.
            return (TEquippedState) player.EquippedGearState[slotNumber];
        }

        protected TEquippedState CreateEquippedGearState(
            EquippedHandlerBase player, int slotNumber)
        {
            player.EquippedGearState[slotNumber] = new TEquippedState();
            return (TEquippedState) player.EquippedGearState[slotNumber];
        }

        protected void DestroyEquippedGearState(
            EquippedHandlerBase player, int slotNumber)
        {
            player.EquippedGearState[slotNumber] = null;
        }

        #endregion

        public TLeafClass StackSize(int size)
        {
            // For example, StackSize(300) logs a warning and stores 255.
            if (size > MAXIMUM_STACK_SIZE)
            {
                Debug.LogWarning(String.Format("Maximum stack size is {0}!", MAXIMUM_STACK_SIZE));
                size = MAXIMUM_STACK_SIZE;
            }

            MaxStackSize = size;
            return (TLeafClass)this;
        }

        public TLeafClass AddResourceTransition(EntityStatResourceTransition transition)
        {
            ResourceTransitions.Add(transition);
            // Puts the transitions panel back into the tooltip if ClearPanels or
            // RemoveTooltipPanel took it out.
            AddTooltipPanel(EToolTipPanel.TransitionsPanel);
            return (TLeafClass) this;
        }

        public List<EToolTipPanel> GetToolTipLayout()
        {
            return _tooltipPanels;
        }

        public TLeafClass ClearPanels()
        {
            _tooltipPanels.Clear();
            return (TLeafClass) this;
        }

        public TLeafClass SetRarity(EItemRarity rarity)
        {
            Rarity = rarity;
            return (TLeafClass) this;
        }

        public TLeafClass AddSlotType(ESlotType slotType)
        {
            if (!_slotTypes.Contains(slotType))
            {
                _slotTypes.Add(slotType);
            }

            return (TLeafClass)this;
        }

        public bool IsSlotType(ESlotType slotType)
        {
            return _slotTypes.Contains(slotType);
        }

        public TLeafClass SetDescriptiveCategory(string category)
        {
            DescriptiveCategoryKey = category;
            return (TLeafClass)this;
        }

        public TLeafClass SetWeight(float weight)
        {
            _weight = weight;
            return (TLeafClass) this;
        }

        public TLeafClass SetWillDropOnDeath(bool willDropOnDeath)
        {
            WillDropOnDeath = willDropOnDeath;
            return (TLeafClass)this;
        }

        public TLeafClass AddTooltipPanel(EToolTipPanel panel)
        {
            // Adding a panel that is already listed leaves the list unchanged, so each panel
            // appears at most once.
            if (_tooltipPanels.Contains(panel))
                return (TLeafClass) this;

            _tooltipPanels.Add(panel);

            return (TLeafClass) this;
        }

        public TLeafClass RemoveTooltipPanel(EToolTipPanel panel)
        {
            _tooltipPanels.Remove(panel);

            return (TLeafClass)this;
        }

        public float GetWeight()
        {
            return _weight;
        }

        public virtual string GetClassTag()
        {
            // A fixed tag, independent of SetDescriptiveCategory, which only affects
            // GetDescriptiveCategoryTag.
            return "Items/Categories/Item";
        }
    }
}
