/*
 * Polls every quarter second for the first LayoutElement under this object. Once one is found, it
 * sets that element's RectTransform offsets from the four fields and then destroys itself, which
 * also ends the polling.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomCaretPositioner : MonoBehaviour
{
	public float Top = 0.0f;
	public float Bottom = 16.0f;
	public float Left = 10;
	public float Right = 10;

	private void Awake()
	{
		InvokeRepeating("Think", 0.0f, 0.25f);
	}

	private void Think()
	{
		LayoutElement e = GetComponentInChildren<LayoutElement>();

		if( !e )
		{
			return;
		}

		RectTransform rect = e.GetComponent<RectTransform>();

		rect.offsetMin = new Vector2( Left, Bottom );
		rect.offsetMax = new Vector2( Right, Top );

		Destroy( this );
	}
}
