/*
 * Base class for one level of the construction browser's chain of rows. Each row offers the values
 * under its parent's current choice and holds a child row for the next level. A row slides its
 * SelectionGrid on screen or off to the left, reuses a pool of selector buttons, and shows its
 * current choice's sprite while hidden. SetValue rebuilds the child from GetChildMapping and pops
 * it in, and SetSelectionFinished passes validity down the chain to the cursor. Subclasses supply
 * the values, counts, mapping and identifier resolution for their level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public abstract class ConstructionSortRow<T> : HurtMonoBehavior, IConstructionSortRow
{
    protected const float RightMargin = 0;
    /// <summary>
    /// Pixels per second for the slide; moving 1920 pixels takes about 0.26 s.
    /// </summary>
    protected const float MoveSpeed = 7500;

    public GameObject SelectorButtonPrefab;

    protected ConstructionSelectedDisplay CurrentlySelectedSprite;

    protected ConstructionBrowserCursor ConstructionBrowserCursor;

    public RectTransform SelectionGrid;

    public GameObject ChildGameObject;
    protected List<ConstructionSelectorButton> Buttons;

    protected object CurrentValue;
    protected object ParentKey;

    private Vector2 _targetAnchorPosition;
    private bool _isInitialised;

    protected IConstructionSortRow ChildRow;

    public bool IsShowing;

    public abstract void Increment();
    protected abstract IDictionary GetChildMapping();
    public abstract void SetIdentifier(ConstructionAttachmentIdentifier identifier);
    public abstract bool Rebuild(object parentKey, IDictionary dictionary);
    public abstract ConstructionAttachmentIdentifier ResolveIdentifier();
    protected abstract int GetCurrentCount();

    public void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// The guard makes this run once, whether it is called from Awake or from a parent's
    /// Initialize, which can set up a child before the child's own Awake.
    /// </summary>
    public void Initialize()
    {
        if (_isInitialised) return;
        _isInitialised = true;

        CurrentlySelectedSprite = GetComponentInChildren<ConstructionSelectedDisplay>();

        ChildRow = ChildGameObject.GetComponentByInterface<IConstructionSortRow>();
        Buttons = new List<ConstructionSelectorButton>();

        ConstructionBrowserCursor = GetComponentInChildren<ConstructionBrowserCursor>();

        // The cursor starts on the summary sprite until a button is clicked.
        ConstructionBrowserCursor.SetTargetTransform(CurrentlySelectedSprite.transform);

        if (ChildRow != null)
        {
            ChildRow.Initialize();
        }
    }

    public void Show()
    {
        IsShowing = true;
        // Slides to the margin, fades out the summary sprite, and marks each button whose Value
        // equals CurrentValue.
        _targetAnchorPosition = new Vector2(RightMargin, 0);
        gameObject.SetActive(true);
        CurrentlySelectedSprite.Hide();
        for (int i = 0; i < Buttons.Count; i++)
        {
            Buttons[i].SetSelected(Buttons[i].Value.Equals(CurrentValue));
        }
    }

    public void Hide(bool hideChildren)
    {
        IsShowing = false;
        CurrentlySelectedSprite.Show();
        // Moving a full screen width to the left takes the grid out of view whatever its size.
        _targetAnchorPosition = new Vector2(-Screen.width, 0);
        if (ChildRow != null && hideChildren)
        {
            ChildRow.Hide(true);
        }
    }

    public void PopInstant()
    {
        // Jumps without sliding to just left of the grid's own width, so a following Show slides
        // it in from there.
        _targetAnchorPosition = new Vector2(-SelectionGrid.rect.width, 0);
        SelectionGrid.anchoredPosition = _targetAnchorPosition;
    }

    public IConstructionSortRow GetChildRow()
    {
        return ChildRow;
    }

    private void Update()
    {
        SelectionGrid.anchoredPosition = Vector2.MoveTowards(SelectionGrid.anchoredPosition, _targetAnchorPosition, MoveSpeed * Time.deltaTime);

        if (!IsShowing)
        {
            // While hidden, the cursor is pointed back at the summary sprite each frame.
            ConstructionBrowserCursor.SetTargetTransform(CurrentlySelectedSprite.transform);
        }
    }

    protected ConstructionSelectorButton GetButtonInstance(int index)
    {
        // Only one button is added per call, so indices must be requested in order starting from
        // 0.
        if (index >= Buttons.Count)
        {
            GameObject newButton = Instantiate(SelectorButtonPrefab);
            newButton.transform.SetParent(SelectionGrid);
            ConstructionSelectorButton button = newButton.GetComponent<ConstructionSelectorButton>();
            Buttons.Add(button);
        }
        ConstructionSelectorButton instance = Buttons[index];
        instance.gameObject.SetActive(true);
        return instance;
    }

    protected void ReleaseButtons(int count)
    {
        // Deactivates the buttons from count upward but keeps them pooled for reuse.
        for (int i = count; i < Buttons.Count; i++)
        {
            Buttons[i].gameObject.SetActive(false);
        }
    }

    protected virtual Sprite GetSprite(string value)
    {
        return SpriteResourceLoader.GetSprite(value);
    }

    protected virtual void SetValue(object value)
    {
        CurrentValue = value;
        if (value != null)
        {
            if (CurrentlySelectedSprite != null && CurrentValue != null)
            {
                // The sprite is set only when this level has entries, and is looked up by the
                // value's string form.
                if (GetCurrentCount() > 0)
                {
                    CurrentlySelectedSprite.SetSprite(GetSprite(GetCurrentValue().ToString()));
                }
            }
        }
        if (ChildRow != null)
        {
            IDictionary childMapping = GetChildMapping();
            if (childMapping != null)
            {
                // When Rebuild returns true, the child first jumps off screen and then slides in.
                if (ChildRow.Rebuild(CurrentValue, childMapping))
                {
                    ChildRow.PopInstant();
                    ChildRow.Show();
                }
            }
        }
    }

    public void SetHighlightPosition(Transform target)
    {
        ConstructionBrowserCursor.SetTargetTransform(target.transform);
    }

    public virtual void SetSelectionFinished(bool isFinished)
    {
        // A finished selection marks the cursor valid and passes "finished" down the chain.
        if (isFinished)
        {
            ConstructionBrowserCursor.SetValid(true);
            ChildRow.SetSelectionFinished(true);
            return;
        }

        IDictionary map = GetChildMapping();
        // With more than one choice under the current value, the child is not finished yet. With
        // zero or one choice, the child is treated as finished and this row's cursor is marked
        // invalid.
        if (map != null && map.Count > 1)
        {
            ChildRow.SetSelectionFinished(false);
        }
        else
        {
            ChildRow.SetSelectionFinished(true);
            ConstructionBrowserCursor.SetValid(false);
        }
    }

    protected virtual T GetCurrentValue()
    {
        // The null check only applies when T is a reference or nullable type.
        T result = (T)CurrentValue;
        if (result == null)
        {
            Debug.LogError("CurrentValue was null!");
        }
        return result;
    }
}
