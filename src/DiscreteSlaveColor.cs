/*
 * Copies the master Image's colour, alpha included, onto this object's CanvasRenderer every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiscreteSlaveColor : MonoBehaviour
{
	public Image Master;

	private CanvasRenderer _thisImage;

	private void Start()
	{
		_thisImage = GetComponent<CanvasRenderer>();
	}

	private void Update()
	{
		_thisImage.SetColor( Master.color );
	}
}
