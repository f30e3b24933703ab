/*
 * Drives one inventory slot widget: it mirrors one slot of an IStorable, builds its child visuals
 * when first needed and shows a tooltip on hover. SetStorage subscribes Inventory_Invalidated to
 * the storage's Invalidated event, and each invalidation reads the slot's item, stack limit and
 * slot type back from storage into the ItemSprite. Update re-applies the take/place overlay every
 * frame and keeps the child objects in a fixed sibling order. The item sprite, foreground overlay
 * and progress bar are GameObjects built in code on first use and reused afterwards. Subclasses
 * hook in through Initialise, SetStorage, Item and OnPointerUp.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class BaseSlot : HurtMonoBehavior, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IItemSlot
{
	/// <summary>
	/// Source of this slot's contents; SetStorage keeps the Invalidated subscription pointing at
	/// it.
	/// </summary>
	public IStorable Storage;
    /// <summary>
    /// Index passed to every Storage query; SetSlotNumber also refreshes the display.
    /// </summary>
    public int SlotNumber;
    protected string DefaultSpriteName;

	protected ItemSprite ItemSprite;
    protected Image ForegroundImage;
    protected DragInventoryItem DragSpriteImage;

    protected bool IsOver;
    protected bool MouseDown;
    protected ItemTooltip ToolTipControl;

    protected RectTransform RectTransform;
	private ItemInstance _item;

    /// <summary>
    /// Fill colour of the progress bar; _backgroundColor is its track.
    /// </summary>
    private Color _foregroundColor = new Color32(200, 200, 200, 255);
    private Color _backgroundColor = new Color32(100, 100, 100, 128);
    /// <summary>
    /// Lets InitialiseBase run once, whichever of Awake, SetStorage or an invalidation reaches it
    /// first.
    /// </summary>
    private bool _isInitialised;
    private Slider _progressSlider;
    /// <summary>
    /// Range copied onto the slider each frame in Update, defaulting to 0 to 1.
    /// </summary>
    private Vector2 _sliderMinMax = new Vector2(0f, 1f);


    #region Virtual Properties
    /// <summary>
    /// Setting an item creates the sprite if needed; setting null hides the progress bar but keeps
    /// the sprite, which then receives the null item.
    /// </summary>
    public virtual ItemInstance Item
    {
        get { return _item; }
        set
        {
            _item = value;
            if (_item != null)
            {
                InitialiseItemSprite();
            }
            else
            {
                HideProgressBar();
            }

            if (ItemSprite != null)
            {
                ItemSprite.Item = _item;
            }
        }
    }
    #endregion //Virtual Properties

	#region Unity
	public void Awake()
    {
        InitialiseBase();
    }

    /// <summary>
    /// The RectTransform and the tooltip and drag singletons are cached before any storage work, so
    /// methods called before Awake still find them.
    /// </summary>
    private void InitialiseBase()
    {
        if (_isInitialised)
            return;

        _isInitialised = true;
        RectTransform = GetComponent<RectTransform>();
        ToolTipControl = Singleton<ItemTooltip>.Instance;
        DragSpriteImage = Singleton<DragInventoryItem>.Instance;
        Initialise();
    }

    /// <summary>
    /// Builds the item sprite child once, sized from the slot's width and centred in the slot.
    /// </summary>
    protected void InitialiseItemSprite()
    {
        if (ItemSprite != null)
            return;

        var newGo = new GameObject("ItemSprite");
        var newRT = newGo.AddComponent<RectTransform>();
        newRT.SetParent(transform);
        newRT.localPosition = new Vector3(-32f, 32f, 0f);
        newRT.localScale = Vector3.one;

        var width = RectTransform.rect.width;
        // A zero-width rect, as before layout has run, falls back to 64.
        if (Math.Abs(width) < 0.1f)
        {
            width = 64f;
        }

        var spacing = Mathf.CeilToInt(width * 0.0625f);
        // For width 64: spacing is ceil(4) = 4 and size is 64 - 4 = 60; for width 80: spacing is
        // 5, the closest power of two is 64, so size is 59.
        var size = Mathf.ClosestPowerOfTwo(Mathf.CeilToInt(width)) - spacing;

        newRT.sizeDelta = new Vector2(size, size);
        newRT.pivot = new Vector2(0.5f, 0.5f);
        newRT.anchorMin = new Vector2(0.5f, 0.5f);
        newRT.anchorMax = new Vector2(0.5f, 0.5f);
        newRT.anchoredPosition = new Vector2(0f, 0f);

        ItemSprite = newGo.AddComponent<ItemSprite>();
        ItemSprite.Item = Item;
        ItemSprite.RefreshVisible();
    }

    /// <summary>
    /// Subclass hook, called once from InitialiseBase after the shared references are cached.
    /// </summary>
    protected virtual void Initialise() {}
    #endregion //Unity

    #region Interface
    public int GetSlotNumber()
    {
        return SlotNumber;
    }

    public void SetSlotNumber(int slotNumber)
    {
        SlotNumber = slotNumber;
		// Refreshes from storage at the new index; if no storage is set yet this logs an error and
		// leaves the slot unchanged.
		Inventory_Invalidated(null, null);
    }
    #endregion //Interface

    #region Public Methods
    /// <summary>
    /// Returning early for the same instance keeps the handler from being subscribed twice; a new
    /// storage is only read on its next Invalidated event or SetSlotNumber call.
    /// </summary>
    public virtual void SetStorage(IStorable storage)
	{
        InitialiseBase();

        if (object.ReferenceEquals(Storage, storage))
            return;

		if (Storage != null)
		{
			Storage.Invalidated -= Inventory_Invalidated;
		}

		Storage = storage;
		Storage.Invalidated += Inventory_Invalidated;
	}
    #endregion //Public Methods

    #region IPointerDownHandler
    public void OnPointerDown(PointerEventData eventData)
    {
        MouseDown = true;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        IsOver = true;
        ShowTooltip();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        IsOver = false;
        ToolTipControl.HideToolTip();
    }
    #endregion //IPointerDownHandler

    #region IPointerUpHandler
    /// <summary>
    /// Releasing the pointer re-evaluates the tooltip, which stays hidden while the pointer is held
    /// down.
    /// </summary>
    public virtual void OnPointerUp(PointerEventData data)
    {
        MouseDown = false;
        ShowTooltip();
    }
    #endregion //IPointerUpHandler

    #region Private Methods
    /// <summary>
    /// Sibling order is re-applied each frame: item sprite at 0, progress bar at 2, foreground
    /// overlay at 3, so the overlay draws over the item.
    /// </summary>
    void Update()
    {
        UpdateForeground();

        if (ItemSprite != null)
        {
            ItemSprite.transform.SetSiblingIndex(0);
        }

        if (_progressSlider != null)
        {
            _progressSlider.transform.SetSiblingIndex(2);
            _progressSlider.minValue = _sliderMinMax.x;
            _progressSlider.maxValue = _sliderMinMax.y;
        }
    }




    /// <summary>
    /// Shows no overlay when the slot allows both taking and placing, a put-only or take-only
    /// sprite when just one is allowed, and a lock sprite when neither is.
    /// </summary>
    void UpdateForeground()
    {
        if (Storage != null)
        {
            bool canTake = Storage.CanTakeItem(GetSlotNumber());
            bool canPut = Storage.CanPlaceItem(GetSlotNumber());

            if (canTake && canPut)
            {
                if (ForegroundImage != null)
                {
                    ForegroundImage.enabled = false;
                }
                return;
            }
            BuildForegroundImage();

            ForegroundImage.enabled = true;
            if (!canTake && canPut)
            {
                ForegroundImage.sprite = SpriteResourceLoader.GetSprite("ItemSlotPut");
                return;
            }
            if (!canPut && canTake)
            {
                ForegroundImage.sprite = SpriteResourceLoader.GetSprite("ItemSlotTake");
                return;
            }
            // Only this lock case falls through to the sibling reorder below.
            ForegroundImage.sprite = SpriteResourceLoader.GetSprite("ItemSlotLockSlot");
        }

        // Reached only when Storage is null or the slot allows neither action; the other cases
        // return earlier.
        if (ForegroundImage != null)
        {
            ForegroundImage.transform.SetSiblingIndex(3);
        }
    }

    /// <summary>
    /// Creates the overlay once as a fixed 64 by 64 image centred in the slot.
    /// </summary>
    private void BuildForegroundImage()
    {

        if (ForegroundImage != null)
            return;

        var newGo = new GameObject("ForegroundImage");
        var newRT = newGo.AddComponent<RectTransform>();
        newRT.SetParent(RectTransform);
        newRT.localPosition = new Vector3(-32f, 32f);
        newRT.anchorMin = new Vector2(0.5f, 0.5f);
        newRT.anchorMax = new Vector2(0.5f, 0.5f);
        newRT.pivot = new Vector2(0.5f, 0.5f);
        newRT.anchoredPosition = new Vector2(0f, 0f);
        newRT.sizeDelta = new Vector2(64f, 64f);

        ForegroundImage = newGo.AddComponent<Image>();

    }

    protected void ShowTooltip()
    {
        // The tooltip needs an item, the pointer over the slot and no button held; otherwise it is
        // hidden.
        if (Item != null && IsOver && !MouseDown)
        {
            ToolTipControl.ShowToolTip(Item);
            ToolTipControl.UpdatePosition(RectTransform.position);
        }
        else
        {
            ToolTipControl.HideToolTip();
        }
    }
    #endregion //Private Methods

    #region Event Handlers
    /// <summary>
    /// Pulls this slot's state from Storage: the item, an optional stack limit and the slot type's
    /// default background. The item sprite is created when any of these needs it.
    /// </summary>
    public void Inventory_Invalidated(IStorable storable, EventArgs e)
    {
        InitialiseBase();
        if (Storage == null)
        {
            Debug.LogError("Attempted to invalidate null storage!");
            return;
        }
        Item = Storage.GetSlot(SlotNumber);

        int maxStackSize;
        // A stack restriction forces the sprite to exist even for an empty slot, so the limit can
        // be shown.
        if (Storage.GetStackRestrction(SlotNumber, out maxStackSize))
        {
            InitialiseItemSprite();
            ItemSprite.MaxStackOverride = maxStackSize;
            ItemSprite.ShowMaxStack = true;
        }
        else if (ItemSprite)
        {
            ItemSprite.ShowMaxStack = false;
        }


        // Slot types without a default background give an empty name and leave the current default
        // sprite as it is.
        DefaultSpriteName = ItemSlotUtilities.GetDefaultSlotBackground(Storage.GetSlotType(SlotNumber));

        if (!String.IsNullOrEmpty(DefaultSpriteName))
        {
            InitialiseItemSprite();
            ItemSprite.SetDefaultSprite(SpriteResourceLoader.GetSprite(DefaultSpriteName));
        }

        // Keeps an open tooltip in step with the slot's new contents.
        if (IsOver)
            ShowTooltip();
	}
    #endregion //Event Handlers

    public void OnDestroy()
    {
        // Unhooks from storage so a destroyed slot no longer receives Invalidated events.
        if (Storage != null)
        {
            Storage.Invalidated -= Inventory_Invalidated;
        }
    }

    void OnDisable()
    {
        if (ItemSprite != null)
        {
            // Called with 0 whenever the slot is disabled.
            ItemSprite.Show(0f);
        }

        if (ToolTipControl)
        {
            IsOver = false;
            // The tooltip is hidden only while a GameManager instance exists.
            if (Singleton<GameManager>.HasInstance())
            {
                ToolTipControl.HideToolTip();
            }
        }
    }

    public void Refresh()
    {
        if (ItemSprite)
        {
            ItemSprite.RefreshVisible();
        }
    }

    /// <summary>
    /// Ignored for an empty slot; otherwise the bar is created or reshown before the value is set.
    /// </summary>
    public void SetProgressValue(float value)
    {
        if (Item == null)
            return;

        InitialiseProgressSlider();
        _progressSlider.value = value;
    }

    /// <summary>
    /// Reactivates an existing bar; the first call builds a strip across the slot's top, 4 px
    /// narrower than the slot, 6 px tall and 2 px below the top edge.
    /// </summary>
    private void InitialiseProgressSlider()
    {
        if (_progressSlider != null)
        {
            _progressSlider.gameObject.SetActive(true);
            return;
        }

        var newGo = new GameObject("Slider");
        var newRt = newGo.AddComponent<RectTransform>();

        newRt.SetParent(transform);
        newRt.SetAsLastSibling();
        newRt.anchorMin = new Vector2(0f, 1f);
        newRt.anchorMax = new Vector2(1f, 1f);
        newRt.pivot = new Vector2(0.5f, 1f);
        newRt.sizeDelta = new Vector2(-4, 6f);
        newRt.anchoredPosition = new Vector2(0f, -2);
        newRt.localScale = Vector3.one;

        var newImage = newGo.AddComponent<Image>();
        newImage.color = _backgroundColor;

        _progressSlider = newGo.AddComponent<Slider>();
        _progressSlider.interactable = false;
        _progressSlider.transition = Selectable.Transition.None;
        _progressSlider.direction = Slider.Direction.LeftToRight;
        _progressSlider.minValue = 0;
        _progressSlider.maxValue = 1;

        // The fill image stretches over the whole bar rect, and the Slider resizes it through
        // fillRect as the value changes.
        var newImageGo = new GameObject("SliderImage");
        var newImageRt = newImageGo.AddComponent<RectTransform>();
        newImageRt.SetParent(newRt);
        newImageRt.anchorMax = Vector2.one;
        newImageRt.anchorMin = Vector2.zero;
        newImageRt.anchoredPosition = Vector2.zero;
        newImageRt.sizeDelta = Vector2.zero;

        var newImageImage = newImageGo.AddComponent<Image>();
        newImageImage.color = _foregroundColor;

        _progressSlider.fillRect = newImageRt;
    }

    /// <summary>
    /// Ignored for an empty slot; the new range reaches the slider on the next Update.
    /// </summary>
    public void SetProgressMinMax(float min, float max)
    {
        if (Item == null)
            return;

        _sliderMinMax = new Vector2(min, max);
    }

    /// <summary>
    /// The bar is only deactivated, so SetProgressValue can show it again without rebuilding.
    /// </summary>
    public void HideProgressBar()
    {
        if (_progressSlider == null)
            return;

        _progressSlider.gameObject.SetActive(false);
    }
}
