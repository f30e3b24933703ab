/*
 * Sets its sphere collider's radius, and on request a coroutine network-destroys the object after
 * a delay.
 */
using System.Collections;
using UnityEngine;

public class NoBuildZoneSphere : HurtMonoBehavior
{
	public void SetRadius(float radius)
	{
		GetComponent<SphereCollider>().radius = radius;
	}

	public void DelayedDestroy(float delay)
	{
		StartCoroutine(DestroyAfter(delay));
	}

	private IEnumerator DestroyAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
	}
}
