/*
 * Finds the first Rewired element map bound to an action for the current player and memoizes it
 * per action name.
 */
using System.Collections.Generic;
using Rewired;

public class ControlMappingQuery
{
	private readonly Dictionary<string, ActionElementMap> _mappings = new Dictionary<string, ActionElementMap>();

	public string GetMapping(string action)
	{
		ActionElementMap map = GetMappingAction(action);
		return map != null ? map.elementIdentifierName : string.Empty;
	}

	public ActionElementMap GetMappingAction(string action)
	{
		ActionElementMap map;
		if (!_mappings.TryGetValue(action, out map))
		{
			map = GameManager.Instance.CurrentPlayerInput.controllers.maps.GetFirstElementMapWithAction(action, true);
			// A null result is stored too, so an unbound action is not searched again until Clear.
			_mappings[action] = map;
		}
		return map;
	}

	/// <summary>
	/// Drops every cached lookup, so the next query reads the current maps again.
	/// </summary>
	public void Clear(string language)
	{
		_mappings.Clear();
	}
}
