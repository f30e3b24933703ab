/*
 * Sizes this RectTransform to fixed fractions of the screen every frame, in the editor as well as
 * in play mode: a 1920x1080 screen with proportions (0.5, 0.25) gives 960x270.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProportionalFill : MonoBehaviour
{
	public Vector2 Proportions;
	private RectTransform _transform;

	private void Start()
	{
		_transform = GetComponent<RectTransform>();
	}

	private void Update()
	{
		_transform.sizeDelta = new Vector2( Screen.width * Proportions.x, Screen.height * Proportions.y );
	}
}
