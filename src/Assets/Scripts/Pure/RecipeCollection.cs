/*
 * Holds recipe definitions in list order so that each recipe can be addressed by a ushort index.
 * It gathers their distinct categories once, in the constructor.
 */
using System;
using System.Collections.Generic;

public class RecipeCollection
{
	private HashSet<string> _categories;

	private List<RecipeDefinition> _recipes;

	public RecipeCollection(List<RecipeDefinition> recipeDefinitions)
	{
		this._recipes = recipeDefinitions;
		this._categories = new HashSet<string>();
		for (int i = 0; i < this._recipes.Count; i++)
		{
			this._categories.Add(this._recipes[i].Category);
		}
	}

	public ushort GetIndexOfRecipe(RecipeDefinition recipe)
	{
		// A recipe not in the list makes IndexOf return -1, which the cast turns into 65535.
		return (ushort)this._recipes.IndexOf(recipe);
	}

	public RecipeDefinition GetRecipeByIndex(ushort index)
	{
		return this._recipes[index];
	}

	public int GetRecipeCount()
	{
		return this._recipes.Count;
	}

	public HashSet<string> GetCategories()
	{
		return this._categories;
	}
}
