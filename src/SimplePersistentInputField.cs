/*
 * Restores an InputField's text from PlayerPrefs under Key on Awake and saves it back whenever
 * editing ends. A saved empty string counts as nothing saved, so the field keeps its own text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimplePersistentInputField : MonoBehaviour
{
	public string Key;
	public InputField Input;

	public void Awake()
	{
		string value = PlayerPrefs.GetString( Key, string.Empty );

		if( !string.IsNullOrEmpty( value ) )
		{
			Input.text = value;
		}

		Input.onEndEdit.AddListener( OnValueChanged );
	}

	private void OnValueChanged( string s )
	{
		PlayerPrefs.SetString( Key, s );
	}
}
