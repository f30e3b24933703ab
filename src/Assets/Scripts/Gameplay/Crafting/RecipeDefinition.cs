/*
 * Describes a crafting recipe: the item generator it produces from, its material list, its craft
 * time (3 by default), its category and its tier. Every setter returns the same instance, so a
 * recipe can be built as one chained expression.
 */
using System.Collections.Generic;
using UnityEngine;


public class RecipeDefinition
{

    public string Category;
    public IItemGenerator Generator;
    public List<ItemInstance> Materials;
    public float CraftTime = 3;
    public int Tier;

    public RecipeDefinition(IItemGenerator generator)
    {
        Materials = new List<ItemInstance>();
        Generator = generator;
    }

    public RecipeDefinition AddMaterial(EItemCode itemId, int stackSize)
    {
        var material = new ItemInstance(GlobalItemManager.Instance.GetItem((int)itemId), stackSize);
        // An unknown item code is logged, but the material is still added with a null item; the
        // int overload does not even log.
        if (material.Item == null)
        {
            Debug.LogError("Error adding item " + itemId);
        }
        Materials.Add(material);
        return this;
    }

    public RecipeDefinition AddMaterial(int itemId, int stackSize)
    {
        Materials.Add(new ItemInstance(GlobalItemManager.Instance.GetItem(itemId), stackSize));
        return this;
    }

    public RecipeDefinition SetCraftTime(float craftTime)
    {
        CraftTime = craftTime;
        return this;
    }

    public RecipeDefinition SetCategory(string category)
    {
        Category = category;
        return this;
    }

    public RecipeDefinition SetTier(int tier)
    {
        Tier = tier;
        return this;
    }
}
