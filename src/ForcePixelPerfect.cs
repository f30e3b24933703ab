/*
 * Starts a coroutine once from Start that, every five seconds, reads each RectTransform under this
 * object, including its own, and assigns its localPosition back unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForcePixelPerfect : MonoBehaviour
{
	private Dictionary<RectTransform, Vector3> _childTransforms;

	private void Start()
	{
		StartCoroutine( EnsurePixelPerfect() );
	}

	public IEnumerator EnsurePixelPerfect()
	{
		while( true )
		{
			// The list is gathered again on each pass, so children added or removed since the last
			// pass are picked up.
			RectTransform[] childGraphics = GetComponentsInChildren<RectTransform>();

			for( int i = 0; i < childGraphics.Length; i++ )
			{
				// An exception from one child is swallowed so the rest of the list is still
				// processed.
				try
				{
					Vector3 oldPos = childGraphics[i].localPosition;

					childGraphics[i].localPosition = oldPos;
				}
				catch( Exception )
				{
				}
			}

			yield return new WaitForSeconds( 5 );
		}
	}

	private void Update()
	{
	}
}
