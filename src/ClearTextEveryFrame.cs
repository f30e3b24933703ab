/*
 * Empties the Text on this object in every LateUpdate, so its contents last only until then and
 * must be written again each frame to stay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearTextEveryFrame : MonoBehaviour
{
	private Text _text;

	private void Start()
	{
		_text = GetComponent<Text>();
	}

	private void LateUpdate()
	{
		_text.text = string.Empty;
	}
}
