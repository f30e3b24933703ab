/*
 * Clamps the scrollbar on this object to the 0 to 1 range every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollBarHack : MonoBehaviour
{
	private Scrollbar _scrollbar;

	private void Start()
	{
		_scrollbar = GetComponent<Scrollbar>();
	}

	private void Update()
	{
		_scrollbar.value = Mathf.Clamp(_scrollbar.value, 0, 1);
	}
}
