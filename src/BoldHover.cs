/*
 * Switches every Text under this object between a hover look and a normal look as the pointer
 * enters and leaves. The Text list is gathered once in Awake, so Texts added later are not
 * affected, and the normal look is restored in Awake and on every enable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoldHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	private Text[] _texts;

	public FontStyle OnHoverStyle;
	public Color OnHoverColor;
	public FontStyle OnExitStyle;
	public Color OnExitColor;
	
	private void Awake()
	{
		_texts = GetComponentsInChildren<Text>();

		for( int i = 0; i < _texts.Length; i++ )
		{
			Text t = _texts[i];

			// Unlike the pointer handlers, this reset takes the full exit colour, alpha included.
			t.color = OnExitColor;
			t.fontStyle = OnExitStyle;
		}
	}

	public void OnPointerEnter(PointerEventData data)
	{
		for( int i = 0; i < _texts.Length; i++ )
		{
			_texts[i].fontStyle = OnHoverStyle;
			// Only RGB comes from the hover colour; the Text's current alpha is kept, so any
			// fading on it is not overridden.
			_texts[i].color = new Color( OnHoverColor.r, OnHoverColor.g, OnHoverColor.b, _texts[i].color.a );
		}
	}

	public void OnPointerExit( PointerEventData data )
	{
		for( int i = 0; i < _texts.Length; i++ )
		{
			_texts[i].fontStyle = OnExitStyle;
			_texts[i].color = new Color( OnExitColor.r, OnExitColor.g, OnExitColor.b, _texts[i].color.a );
		}
	}

	private void OnEnable()
	{
		for( int i = 0; i < _texts.Length; i++ )
		{
			Text t = _texts[i];

			t.color = OnExitColor;
			t.fontStyle = OnExitStyle;
		}
	}
}
