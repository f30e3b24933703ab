/*
 * Eases a CanvasRenderer's RGB toward TargetColor each frame and leaves its alpha alone; SetColor
 * only changes the target.
 */
using UnityEngine;

public class ColorLerp : MonoBehaviour
{
	public Color TargetColor = Color.white;
	public float Speed = 0.1f;
	private Color _currentColor;

	private bool _hasSetImmediate;

	private CanvasRenderer _renderer;

	private void Update()
	{
		if( !_renderer )
		{
			_renderer = GetComponent<CanvasRenderer>();

			if( !_renderer )
			{
				Debug.LogError("You've got a ColorLerp that can't find an renderer! " + gameObject.name);
				Destroy(this);
			}
		}

		// The first frame after enabling jumps straight to the target RGB, keeping the renderer's
		// current alpha, so a re-enabled element does not fade in from a stale colour.
		if( !_hasSetImmediate )
		{
			_currentColor = _renderer.GetColor();
			_currentColor = new Color(TargetColor.r, TargetColor.g, TargetColor.b, _currentColor.a);
			_hasSetImmediate = true;
		}
		else
		{
			// Speed is the fraction of the remaining gap closed per frame, so the ease depends on
			// frame rate: at 0.1, about 65% of the gap is gone after 10 frames.
			_currentColor = Color.Lerp( _currentColor, new Color( TargetColor.r, TargetColor.g, TargetColor.b, _currentColor.a ), Speed );
		}

		_renderer.SetColor( _currentColor );
	}

	public void SetColor( Color color )
	{
		TargetColor = color;
	}

	private void OnDisable()
	{
		_hasSetImmediate = false;
	}
}
