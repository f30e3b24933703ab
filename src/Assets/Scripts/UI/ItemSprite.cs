/*
 * Draws an item's icon and stack count on a UI object. It adds its own Image on first use, and
 * adds a Count text child only once a count must be shown. Setting Item, Visible or the default
 * sprite each goes through RefreshVisible. RefreshVisible takes the icon from the item, falls back
 * to the default sprite, or deactivates the object. Show schedules a delayed DoShow guarded by a
 * queued flag, while Hide takes effect at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSprite : MonoBehaviour
{
    private const int CountFontSize = 15;

    public bool ShowEmptyCount;
    public bool ShowMaxStack;

    /// <summary>
    /// A negative value means the item's own MaxStackSize is shown, or a question mark when the
    /// slot is empty.
    /// </summary>
    public int MaxStackOverride = -1;

    protected Text Count;
    protected Sprite DefaultSprite;
    protected Image Image;

    private bool _isInitialised;
    private bool _visible;

    /// <summary>
    /// Set while a delayed DoShow is pending, so further Show calls are ignored until it runs.
    /// </summary>
    private bool _showQueued;

    private ItemInstance _item;

    /// <summary>
    /// Empty slot: an empty string, unless ShowEmptyCount is set, which gives "0", "0 / ?" or "0 /
    /// N". Filled slot: a stack of 5 with ShowMaxStack and a max of 20 gives "5 / 20". A single
    /// item with neither flag set gives an empty string, which hides the label.
    /// </summary>
    private string CurrentCountString
    {
        get
        {
            if (_item == null)
            {
                var show = string.Empty;
                if (ShowEmptyCount)
                {
                    if (ShowMaxStack)
                    {
                        if (MaxStackOverride < 0)
                            show = "0 / ?";
                        else
                            show = string.Format("0 / {0}", MaxStackOverride);
                    }
                    else
                        show = "0";
                }

                return show;
            }

            var stackSize = _item.StackSize;
            var showCount = stackSize.ToString();
            if (ShowMaxStack)
                showCount = string.Format("{0} / {1}", showCount, MaxStackOverride < 0 ? _item.Item.MaxStackSize : MaxStackOverride);
            if (!ShowEmptyCount && !ShowMaxStack && stackSize <= 1)
                showCount = string.Empty;

            return showCount;
        }
    }

    public void Awake()
    {
        Initialise();
    }

    public void Start()
    {
        RefreshVisible();
    }

    public void SetDefaultSprite(Sprite sprite)
    {
        if (DefaultSprite == sprite) // Don't dirtify the sprite unless we need to
            return;
        DefaultSprite = sprite;
        RefreshVisible();
    }

    /// <summary>
    /// Whichever of Awake or RefreshVisible runs first adds the Image, and only once.
    /// </summary>
    private void Initialise()
    {
        if (_isInitialised)
            return;

        Image = gameObject.AddComponent<Image>();

        _isInitialised = true;
        _visible = true;
    }

    public ItemInstance Item
    {
        get { return _item; }
        set
        {
            _item = value;
            RefreshVisible();
        }
    }

    private void InitialiseCount()
    {
        if (Count != null)
            return;

        // Builds the label at runtime: stretched across the parent, text aligned to the lower
        // right, with a one-unit black outline.
        var countObject = new GameObject("Count");
        var t = countObject.AddComponent<RectTransform>();
        t.SetParent(transform);

        t.localPosition = new Vector3(-30f, 34f, 0f);
        t.sizeDelta = new Vector2(0f, 4f);
        t.pivot = new Vector2(1f, 0);
        t.anchorMin = new Vector2(0f, 0f);
        t.anchorMax = new Vector2(1f, 1f);

        t.anchoredPosition = new Vector2(0f, -4f);
        Count = countObject.AddComponent<Text>();
        Count.gameObject.SetActive(true);
        Count.fontSize = CountFontSize;
        Count.font = Singleton<UIReferenceTracker>.Instance.BoldFont;
        Count.horizontalOverflow = HorizontalWrapMode.Overflow;
        Count.raycastTarget = false;
        Count.alignment = TextAnchor.LowerRight;

        var shadow = countObject.AddComponent<Outline>();
        shadow.useGraphicAlpha = true;
        shadow.effectColor = Color.black;
        shadow.effectDistance = new Vector2(1f, 1f);
    }

    public bool Visible
    {
        get { return _visible; }
        set
        {
            _visible = value;
            RefreshVisible();
        }
    }

    public void RefreshVisible()
    {
        Initialise();
        if (_visible)
        {
            gameObject.SetActive(true);

            // The item's icon takes priority over DefaultSprite; with neither, the object is
            // deactivated even when Visible is true.
            if (Item != null && Item.Item != null)
                Image.sprite = SpriteResourceLoader.GetSprite(Item.Item.GetIconName(), false);
            else if (DefaultSprite)
                Image.sprite = DefaultSprite;
            else
                gameObject.SetActive(false);
        }
        else
            gameObject.SetActive(false);

        // The count text is updated even while hidden, and its child object is created only the
        // first time a nonempty string appears.
        if (!string.IsNullOrEmpty(CurrentCountString))
        {
            InitialiseCount();
            Count.gameObject.SetActive(true);
            Count.text = CurrentCountString;
        }
        else
        {
            if (Count != null)
                Count.gameObject.SetActive(false);
        }
    }

    public void Show(float delay = 0)
    {
        if (_showQueued)
            return; //Don't trigger multiple shows

        _showQueued = true;

        CancelInvoke("DoShow");

        Invoke("DoShow", delay);
    }

    private void DoShow()
    {
        _showQueued = false;
        Visible = true;
        RefreshVisible();
    }

    public void Hide()
    {
        Visible = false;
        RefreshVisible();
    }

    public Sprite GetSprite()
    {
        if (Image == null)
            return null;
        return Image.sprite;
    }
}
