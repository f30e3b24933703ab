/*
 * Dims a Scrollbar to 10% opacity when its handle fills the whole track, and shows it at full
 * opacity otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( CanvasGroup ) )]
public class SmartScrollbar : MonoBehaviour
{
	private Scrollbar _scrollbar;
	private CanvasGroup _canvasGroup;

	private void Awake()
	{
		_scrollbar = GetComponentInChildren<Scrollbar>();
		// GetComponentInChildren checks this object first, so the required CanvasGroup on this
		// object is the one used.
		_canvasGroup = GetComponentInChildren<CanvasGroup>();
	}
	
	private void Update()
	{
		_canvasGroup.alpha = Mathf.Approximately( _scrollbar.size, 1 ) ? 0.1f : 1;
	}
}
