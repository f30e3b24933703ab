/*
 * Restores a Toggle's state from PlayerPrefs under Key and saves each change. With nothing saved,
 * the Toggle keeps its scene state; any stored value other than 1 reads as off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Toggle ) )]
public class SimplePersistentToggle : MonoBehaviour
{
	public string Key;
	public Toggle Toggle;

	public void Awake()
	{
		int value = PlayerPrefs.GetInt( Key, Toggle.isOn ? 1 : 0 );

		Toggle.isOn = value == 1;

		// The listener is added after loading, so restoring the state does not write it straight
		// back.
		Toggle.onValueChanged.AddListener(OnValueChanged);
	}

	private void OnValueChanged( bool s )
	{
		PlayerPrefs.SetInt( Key, s ? 1 : 0 );
	}
}
