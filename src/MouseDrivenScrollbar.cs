/*
 * Moves a Scrollbar with the mouse wheel while the pointer is over this object, using the pointer
 * enter and exit events to track hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MouseDrivenScrollbar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Scrollbar Scrollbar;
	public float Sensitivity = 1;
	public bool MouseIsOver;


	private void Start()
	{
	}

	private void Update()
	{
		if( MouseIsOver )
		{
			float amount = Input.GetAxis( "Mouse ScrollWheel" );

			// Higher Sensitivity means slower scrolling: a wheel value of 0.1 with Sensitivity 2
			// adds 0.05, and the result is kept within 0 to 1.
			Scrollbar.value = Mathf.Clamp( Scrollbar.value + amount / Sensitivity, 0, 1 );
		}
	}

	public void OnPointerEnter(PointerEventData data)
	{
		MouseIsOver = true;
	}
	public void OnPointerExit(PointerEventData data)
	{
		MouseIsOver = false;
	}
}
