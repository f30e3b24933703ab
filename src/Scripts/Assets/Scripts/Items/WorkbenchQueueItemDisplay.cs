/*
 * Shows one queued workbench recipe: the produced item's icon, one slot per material, a cancel
 * button and a progress slider. UpdateDisplay can be called again on the same display to show a
 * different recipe; Cancel asks the CrafterWindow singleton to remove this display's GameObject
 * from the queue.
 */
using UnityEngine;

public class WorkbenchQueueItemDisplay : MonoBehaviour
{

    public DisplaySlot[] Ingredients;
    public DisplaySlot ItemIcon;
    RecipeDefinition _recipe;
    public UnityEngine.UI.Button CancelButton;
    public UnityEngine.UI.Slider Slider;
    // Use this for initialization
    void Start()
    {

    }

    public void UpdateDisplay(RecipeDefinition recipe)
    {
        _recipe = recipe;
        ItemIcon.SetItem(_recipe.Generator.GetDisplayItem());

        // Materials must not outnumber the Ingredients slots, or this loop indexes past the array.
        for (int i = 0; i < _recipe.Materials.Count; i++)
        {
            Ingredients[i].SetItem(_recipe.Materials[i]);
        }
        // Slots beyond the recipe's materials are cleared, so a recipe with 2 materials shown in 4
        // slots leaves slots 2 and 3 empty.
        for (int i = _recipe.Materials.Count; i < Ingredients.Length; i++)
        {
            Ingredients[i].SetItem(null);
        }

        // Clearing first stops repeated UpdateDisplay calls from stacking several Cancel handlers
        // on the button.
        CancelButton.onClick.RemoveAllListeners();
        CancelButton.onClick.AddListener(Cancel);

        Slider.value = 0f;
    }


    // Update is called once per frame
    void Update()
    {


    }

    public void Cancel()
    {
        Singleton<CrafterWindow>.Instance.CancelItem(gameObject);
    }
}
