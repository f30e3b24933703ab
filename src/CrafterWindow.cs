/*
 * Drives a crafting window for one crafter: OnTargetSet binds the window to a target's
 * CrafterProxy, builds pooled category and recipe buttons, and subscribes Invalidated to the
 * crafter's change event. Selection goes one way only: recipe and category clicks call
 * SelectRecipe on the crafter, and the UI changes only when Invalidated runs. Invalidated then
 * shows the selected recipe's category, its output and its materials, and moves the button
 * highlights before redrawing the queue. Update fills the progress slider of the first queue entry
 * each frame. Buttons and queue entries are reused by index, and surplus ones are deactivated
 * rather than destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class CrafterWindow : InteractionWindowBase<CrafterWindow>
{
    public GameObject CategoryContainer;
    public GameObject CategoryTemplate;
    public ForcePosition ForceRecipePosition;
    public Color NormalColor;
    public GameObject QueueContainer;
    public GameObject QueueTemplate;
    public GameObject RecipeContainer;
    public GameObject RecipeTemplate;
    public DisplaySlot[] RequiredMats;
    public Color SelectedColor;
    public GameObject StoragePanel;
    public ItemSlot[] StorageSlots;
    public DisplaySlot TargetItemSprite;

    public CrafterProxy Crafter;

    private List<GameObject> _categoriesGameObjects;
    /// <summary>
    /// Maps a category name to its category button and the recipe buttons in that category; null or
    /// empty categories are stored under "Uncategorised".
    /// </summary>
    private Dictionary<string, KeyValuePair<Button, List<Button>>> _categoryButtonMap;
    private List<GameObject> _queueGameObjects;
    /// <summary>
    /// Keyed by the recipe's index in Crafter.RecipeDefinitions, which is also the value passed to
    /// SelectRecipe.
    /// </summary>
    private Dictionary<int, Button> _recipeButtonMap;
    private List<GameObject> _recipesGameObjects;
    private RecipeDefinition _selectedRecipe;
    /// <summary>
    /// Index of the recipe button that is currently highlighted; it starts at 0, so the first
    /// Invalidated call un-highlights button 0 before highlighting the crafter's real selection.
    /// </summary>
    private int _selectedRecipeIndex;
    private ItemDragRedirect[] _redirects;

    public override string WindowName
    {
        get { return "WorkbenchWindow"; }
    }

    protected override void Initialise()
    {
        _categoriesGameObjects = new List<GameObject>();
        _recipesGameObjects = new List<GameObject>();
        _queueGameObjects = new List<GameObject>();
        _recipeButtonMap = new Dictionary<int, Button>();
        _categoryButtonMap = new Dictionary<string, KeyValuePair<Button, List<Button>>>();
        _redirects = GetComponentsInChildren<ItemDragRedirect>();
    }

    public override void OnTargetSet(GameObject target)
    {
        Reset();
        _selectedRecipe = null;
        _selectedRecipeIndex = 0;
        for (int j = 0; j < _redirects.Length; j++)
        {
            // Points each drag redirect found under the window at the target's storage.
            _redirects[j].SetData(TargetStorage, 0, 9999);
        }
        Crafter = target.GetComponent<CrafterProxy>();
        // OnInteractionEnded clears this event by setting it to null, which removes every
        // subscriber and not only this window's handler.
        Crafter.Invalidated += new VoidEventHandler(Invalidated);
        Crafter.ClientRequestUpdate();
        PopulateListButtons();
        if (!Crafter.IsLocal)
        {
            for (int i = 0; i < StorageSlots.Length; i++)
            {
                // Storage slots are bound only for non-local crafters, which matches the panel
                // being shown only in that case below.
                StorageSlots[i].SetStorage(TargetStorage);
                StorageSlots[i].Refresh();
            }
        }
        StoragePanel.SetActive(!Crafter.IsLocal);
        TargetStorage.Invalidate(false);
        // Calling Invalidated directly makes the window show the crafter's current state without
        // waiting for the next change event.
        Invalidated();
    }

    protected override void OnInteractionEnded()
    {
        if (Crafter != null)
        {
            Crafter.Invalidated = null;
            Crafter = null;
        }
    }

    public void Update()
    {
        // Only the first queue entry shows progress. For example, with a total time of 10 and 4
        // remaining, the slider is set to (10 - 4) / 10 = 0.6.
        if ((Crafter != null) && (Crafter.ItemQueue.Count > 0) && (_queueGameObjects.Count > 0))
        {
            WorkbenchQueueItemDisplay component = _queueGameObjects[0].GetComponent<WorkbenchQueueItemDisplay>();
            if (component)
            {
                component.Slider.value = (Crafter.TotalCompletionTime - Crafter.TimeTilCompletion) /
                                         Crafter.TotalCompletionTime;
            }
        }
    }

    #region Recipe List

    /// <summary>
    /// Categories are built before recipes because each recipe adds its button to its category's
    /// list through CategoryButtons, which throws if that category is not in the map. Each recipe's
    /// category must therefore come from GetCategories.
    /// </summary>
    public void PopulateListButtons()
    {
        _recipeButtonMap.Clear();
        _categoryButtonMap.Clear();
        HashSet<string>.Enumerator enumerator = Crafter.RecipeDefinitions.GetCategories().GetEnumerator();
        int num = 0;
        while (enumerator.MoveNext())
        {
            string thisCategoryString = enumerator.Current;
            if (string.IsNullOrEmpty(thisCategoryString))
            {
                thisCategoryString = "Uncategorised";
            }
            Button nextCategoryButton = GetNextCategoryButton(num);
            nextCategoryButton.gameObject.SetActive(true);
            nextCategoryButton.GetComponentInChildren<Text>().text =
                LocalizationUtilities.TryTranslation(thisCategoryString);
            nextCategoryButton.onClick.RemoveAllListeners();
            // thisCategoryString is declared inside the loop, so each listener captures its own
            // category name.
            nextCategoryButton.onClick.AddListener(() => { ChangeCategory(thisCategoryString); });
            _categoryButtonMap[thisCategoryString] =
                new KeyValuePair<Button, List<Button>>(nextCategoryButton, new List<Button>());
            ChangeButtonSelected(nextCategoryButton, false);
            num++;
        }
        // Pooled category objects beyond the current category count are hidden, not destroyed.
        for (int j = num; j < _categoriesGameObjects.Count; j++)
        {
            _categoriesGameObjects[j].SetActive(false);
        }
        RecipeCollection recipeDefinitions = Crafter.RecipeDefinitions;
        int recipeCount = recipeDefinitions.GetRecipeCount();
        for (ushort i = 0; i < recipeCount; i++)
        {
            string stringKey = recipeDefinitions.GetRecipeByIndex(i).Generator.GetName();
            Button nextRecipeButton = GetNextRecipeButton(i);
            nextRecipeButton.gameObject.SetActive(true);
            nextRecipeButton.gameObject.GetComponentInChildren<Text>().text =
                LocalizationUtilities.TryTranslation(stringKey);
            nextRecipeButton.onClick.RemoveAllListeners();
            // The loop variable is copied because older C# compilers share a single for-loop
            // variable across iterations, and every lambda would then see the final index.
            ushort closureIndex = i;
            nextRecipeButton.onClick.AddListener(() => { SelectRecipe(closureIndex); });
            CategoryButtons(recipeDefinitions.GetRecipeByIndex(i).Category).Value.Add(nextRecipeButton);
            _recipeButtonMap[i] = nextRecipeButton;
            // Recipe buttons stay hidden until Invalidated shows the buttons of the selected
            // recipe's category.
            nextRecipeButton.gameObject.SetActive(false);
            ChangeButtonSelected(nextRecipeButton, false);
        }
        for (int k = recipeCount; k < _recipesGameObjects.Count; k++)
        {
            _recipesGameObjects[k].SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same "Uncategorised" substitution as PopulateListButtons, so a recipe with a null
    /// or empty category finds the button that was built for it.
    /// </summary>
    private KeyValuePair<Button, List<Button>> CategoryButtons(string category)
    {
        return _categoryButtonMap[string.IsNullOrEmpty(category) ? "Uncategorised" : category];
    }

    /// <summary>
    /// Returns the pooled button at this index, or instantiates one from the template and adds it
    /// to the pool. Indices are requested in ascending order, so the pool grows one entry at a
    /// time.
    /// </summary>
    private Button GetNextCategoryButton(int categoryIndex)
    {
        if (categoryIndex < _categoriesGameObjects.Count)
        {
            return _categoriesGameObjects[categoryIndex].GetComponent<Button>();
        }
        GameObject item = Instantiate(CategoryTemplate);
        item.transform.SetParent(CategoryContainer.transform);
        _categoriesGameObjects.Add(item);
        return item.GetComponent<Button>();
    }

    private Button GetNextRecipeButton(int recipeIndex)
    {
        if (recipeIndex < _recipesGameObjects.Count)
        {
            return _recipesGameObjects[recipeIndex].GetComponent<Button>();
        }
        GameObject item = Instantiate(RecipeTemplate);
        item.transform.SetParent(RecipeContainer.transform);
        _recipesGameObjects.Add(item);
        return item.GetComponent<Button>();
    }

    /// <summary>
    /// Clicking a category acts as a click on its first recipe button, which calls SelectRecipe.
    /// The category then becomes visible only after the crafter reports the change back through
    /// Invalidated.
    /// </summary>
    public void ChangeCategory(string newCategory)
    {
        Button button = _categoryButtonMap[newCategory].Value.FirstOrDefault();
        if (button == null)
        {
            Debug.Log("Empty category selected, unexpected.");
        }
        else
        {
            button.onClick.Invoke();
        }
        // Runs even when the category is empty.
        ForceRecipePosition.ForceY(0f);
    }

    private void Reset()
    {
    }

    #endregion

    #region Button Callbacks

    public void CraftButtonPressed()
    {
        // Crafts whichever recipe the crafter holds as selected, not a value stored in this
        // window.
        Crafter.StartCraftingSelected();
        Singleton<AudioClipManager>.Instance.PlayClipFromPool(ESoundGroupType.Repair, Crafter.transform.position, 1f,
            null);
    }

    public void SelectRecipe(ushort index)
    {
        // The window's own selection state is changed later, in Invalidated, after the crafter
        // fires its event.
        Crafter.SetRecipeIndex(index);
    }

    #endregion

    /// <summary>
    /// Creates a queue entry under QueueContainer; RedrawQueue stores the result in
    /// _queueGameObjects.
    /// </summary>
    public GameObject AddDisplay(RecipeDefinition item)
    {
        GameObject gameObject = Instantiate(QueueTemplate);
        gameObject.transform.SetParent(QueueContainer.transform);
        WorkbenchQueueItemDisplay component = gameObject.GetComponent<WorkbenchQueueItemDisplay>();
        component.UpdateDisplay(item);
        return gameObject;
    }

    /// <summary>
    /// The recipes are compared by reference. When the selection is unchanged, only the queue is
    /// redrawn.
    /// </summary>
    private void Invalidated()
    {
        if (Crafter == null)
        {
            return;
        }

        RecipeDefinition recipeByIndex = Crafter.RecipeDefinitions.GetRecipeByIndex(Crafter.SelectedRecipeIndex);
        if (_selectedRecipe != recipeByIndex)
        {
            // Hides the previous category's recipe buttons and removes its highlight before the
            // new category is shown.
            if (_selectedRecipe != null)
            {
                KeyValuePair<Button, List<Button>> keyValuePair = CategoryButtons(_selectedRecipe.Category);
                ChangeButtonSelected(keyValuePair.Key, false);
                foreach (Button button in keyValuePair.Value)
                {
                    button.gameObject.SetActive(false);
                }
            }
            _selectedRecipe = recipeByIndex;
            if (_selectedRecipe != null)
            {
                KeyValuePair<Button, List<Button>> keyValuePair2 = CategoryButtons(_selectedRecipe.Category);
                ChangeButtonSelected(keyValuePair2.Key, true);
                foreach (Button button2 in keyValuePair2.Value)
                {
                    button2.gameObject.SetActive(true);
                }
                TargetItemSprite.SetItem(_selectedRecipe.Generator.GetDisplayItem());
                // Material slots past the recipe's material count are cleared. For example, with 4
                // slots and 2 materials, slots 2 and 3 get a null item.
                for (int i = 0; i < RequiredMats.Length; i++)
                {
                    if (i < _selectedRecipe.Materials.Count)
                    {
                        RequiredMats[i].SetItem(_selectedRecipe.Materials[i]);
                    }
                    else
                    {
                        RequiredMats[i].SetItem(null as ItemInstance);
                    }
                }
            }
            // Moves the recipe highlight from the previously stored index to the crafter's current
            // index.
            ChangeButtonSelected(_recipeButtonMap[_selectedRecipeIndex], false);
            _selectedRecipeIndex = Crafter.SelectedRecipeIndex;
            ChangeButtonSelected(_recipeButtonMap[_selectedRecipeIndex], true);
        }
        RedrawQueue();
    }

    /// <summary>
    /// ColorBlock is a struct, so it is copied, changed and assigned back for the button to take
    /// the new color.
    /// </summary>
    private void ChangeButtonSelected(Button button, bool selected)
    {
        ColorBlock colors = button.colors;
        colors.normalColor = selected ? SelectedColor : NormalColor;
        button.colors = colors;
    }

    #region Queue

    public void CancelItem(GameObject item)
    {
        // Positions in _queueGameObjects match positions in Crafter.ItemQueue because RedrawQueue
        // fills both in order. IndexOf returns -1 for an item that is not in the list.
        int targetIndex = _queueGameObjects.IndexOf(item);
        Crafter.ClientCancelItem(targetIndex);
    }

    /// <summary>
    /// Reuses pooled entries, adds new ones only past the end of the pool, and hides the extras.
    /// For example, with 2 queued items and 4 pooled entries, entries 0 and 1 are updated and
    /// entries 2 and 3 are hidden.
    /// </summary>
    private void RedrawQueue()
    {
        for (int i = 0; i < Crafter.ItemQueue.Count; i++)
        {
            if (i < _queueGameObjects.Count)
            {
                _queueGameObjects[i].SetActive(true);
                _queueGameObjects[i].GetComponent<WorkbenchQueueItemDisplay>().UpdateDisplay(Crafter.RecipeDefinitions.GetRecipeByIndex(Crafter.ItemQueue[i]));
            }
            else
            {
                _queueGameObjects.Add(AddDisplay(Crafter.RecipeDefinitions.GetRecipeByIndex(Crafter.ItemQueue[i])));
            }
        }
        for (int j = Crafter.ItemQueue.Count; j < _queueGameObjects.Count; j++)
        {
            _queueGameObjects[j].SetActive(false);
        }
    }
    #endregion
}
