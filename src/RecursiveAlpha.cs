using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades every child graphic except those marked DontFade by scaling the alpha each one had at
/// Start by Alpha; graphics added later are not tracked.
/// </summary>
public class RecursiveAlpha : MonoBehaviour
{
	public float Alpha = 1f;
	private float _lastAlpha;
	private List<KeyValuePair<Graphic, float>> _items;
	private void Start()
	{
		// -1 never matches a clamped Alpha, so the first Update always applies it.
		_lastAlpha = -1f;
		var graphics = GetComponentsInChildren<Graphic>();
		_items = new List<KeyValuePair<Graphic, float>>();
		foreach (var graphic in graphics)
		{
			if (graphic.GetComponent<DontFade>() == null)
			{
				_items.Add(new KeyValuePair<Graphic, float>(graphic, graphic.color.a));
			}
		}
	}

	private void Update()
	{
		if (_items == null)
		{
			Start();
		}
		Alpha = Mathf.Clamp(Alpha, 0, 1);
		if (Mathf.Approximately(_lastAlpha, Alpha))
		{
			return;
		}

		for (int i = 0; i < _items.Count; i++)
		{
			var color = _items[i].Key.color;
			// Scales the recorded alpha rather than the current one: an original 0.5 at Alpha 0.4
			// becomes 0.2, and Alpha 1 restores 0.5.
			color.a = Alpha * _items[i].Value;
			_items[i].Key.color = color;
		}
		_lastAlpha = Alpha;
	}
}
