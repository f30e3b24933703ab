/*
 * Flickers a CanvasRenderer's alpha by picking a random value in Range every Frequency seconds.
 * The value is either applied at once or used as a target to ease toward.
 */
using UnityEngine;

public class RandomAlpha : MonoBehaviour
{
	public bool Instant;
	public float Frequency = 0.3f;
	public float _target;
	private CanvasRenderer _canvasRenderer;
	public Vector2 Range;

	private void Start()
	{
		_canvasRenderer = GetComponent<CanvasRenderer>();

		// Frequency is read only here, so changing it later does not alter the repeat interval.
		InvokeRepeating( "Flicker", 0, Frequency );
	}

	private void Flicker()
	{
		if( Instant )
		{
			_canvasRenderer.SetAlpha( Random.Range( Range.x, Range.y ) );
		}
		else
		{
			_target = Random.Range( Range.x, Range.y );
		}
	}

	private void Update()
	{
		if( Instant )
		{
			return;
		}

		// Each frame closes 10% of the gap to the latest target.
		_canvasRenderer.SetAlpha( Mathf.Lerp( _canvasRenderer.GetAlpha(), _target, 0.1f ) );
	}
}
