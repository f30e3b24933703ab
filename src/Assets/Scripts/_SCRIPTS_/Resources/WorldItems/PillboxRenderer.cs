/*
 * Shades a pillbox part by its height. Before each render, it sets _YLevel to the local y divided
 * by the parent DoorPillboxClient's open y, clamped to 0.3–0.7. Update uses MovingMaterial under
 * deferred shading or when y is above 0.2, and ForwardStaticMaterial otherwise.
 */
using UnityEngine;

public class PillboxRenderer : MonoBehaviour {
	public float YLevel;
	public Material MovingMaterial;
	public Material ForwardStaticMaterial;

	/// <summary>
	/// One block is shared by every instance, which works because each renderer sets _YLevel right
	/// before applying the block.
	/// </summary>
	private static MaterialPropertyBlock _materialPropertyBlock;
	private MeshRenderer _renderer;
	private Camera _camera;
	private DoorPillboxClient _doorPillboxClient;

	public void Awake() { 
		_camera = CameraManager.Instance.WorldCamera;
		_renderer = GetComponent<MeshRenderer>();
		_doorPillboxClient = GetComponentInParent<DoorPillboxClient>();
		if (_materialPropertyBlock == null) {
			_materialPropertyBlock = new MaterialPropertyBlock();
		}
	}

	public void OnWillRenderObject() {
		// Example: a local y of 0.5 with OpenPosition.y of 2 gives 0.25, which is clamped up to
		// 0.3.
		YLevel = Mathf.Clamp(transform.localPosition.y / _doorPillboxClient.OpenPosition.y, 0.30f, 0.7f);
		_materialPropertyBlock.SetFloat("_YLevel", YLevel);
		_renderer.SetPropertyBlock(_materialPropertyBlock);
	}

	private void Update() {
		if (_camera.actualRenderingPath == RenderingPath.DeferredShading) {
			_renderer.sharedMaterial = MovingMaterial;
			return;
		}

		if (transform.localPosition.y > 0.2f) {
			_renderer.sharedMaterial =  MovingMaterial;
		} else {
			_renderer.sharedMaterial = ForwardStaticMaterial;
		}
		
	}
}
