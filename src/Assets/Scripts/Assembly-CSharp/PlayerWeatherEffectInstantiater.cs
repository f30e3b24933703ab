/*
 * Spawns one EffectorPrefab copy as a sibling of this object at the parent's origin, then removes
 * only this component, so the spawn happens once.
 */
using UnityEngine;

public class PlayerWeatherEffectInstantiater : MonoBehaviour
{
	public GameObject EffectorPrefab;

	private void Start()
	{
		GameObject gameObject = Object.Instantiate(EffectorPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		gameObject.transform.parent = base.transform.parent;
		gameObject.transform.localPosition = Vector3.zero;
		Object.Destroy(this);
	}
}
