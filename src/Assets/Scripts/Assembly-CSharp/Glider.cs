/*
 * Rotates a glider model and toggles its visibility. Start caches the first two child renderers
 * and so needs at least two. Show and Hide switch both renderers together and do nothing before
 * Start runs.
 */
using UnityEngine;

public class Glider : MonoBehaviour {

	private Renderer _renderObj = null;
	private Renderer _renderObj2 = null;
	private Renderer _renderObj3 = null;

	// Use this for initialization
	void Start () {
		this._renderObj = GetComponentsInChildren<Renderer>()[0];
		this._renderObj2 = GetComponentsInChildren<Renderer>()[1];
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetAngle(Quaternion angle) {
		this.transform.localRotation = angle;
	}

	public void Show() {
		if (this._renderObj == null)
			return;
		this._renderObj.enabled = this._renderObj2.enabled = true;
	}

	public void Hide() {
		if (this._renderObj == null)
			return;
		this._renderObj.enabled = this._renderObj2.enabled = false;
	}

}
