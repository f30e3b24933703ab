/*
 * Builds a column of Steps haze prefab copies under this object and scrolls them every frame. Any
 * copy that passes the column's top is sent back, and each copy's _BumpAmt shader value is set
 * from its height.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeatHazeEffect : MonoBehaviour
{
	public GameObject HeatHazePrefab;

	public Vector3 Scale;

	public Vector3 Translation;

	public List<GameObject> HazeInstances;

	private bool _isOn;

	public int Steps = 10;

	private void Start()
	{
		HazeInstances = new List<GameObject>();
		for (int i = 0; i < Steps; i++)
		{
			GameObject gameObject = Object.Instantiate(HeatHazePrefab);
			HazeInstances.Add(gameObject);
			gameObject.transform.localScale = Scale;
			// The world position is set before parenting, so each copy keeps the world height i *
			// Scale.y after it is parented.
			gameObject.transform.position = new Vector3(0f, i * Scale.y, 0f);
			gameObject.transform.parent = base.transform;
		}
	}

	private void Update()
	{
		for (int i = 0; i < HazeInstances.Count; i++)
		{
			GameObject gameObject = HazeInstances[i];
			// This is the fraction of the column climbed. With Steps 10 and Scale.y 2 the column
			// is 20 tall, so local y 10 gives 0.5 and a _BumpAmt of 64.
			float num = gameObject.transform.localPosition.y / (Scale.y * Steps);
			if (num >= 1f)
			{
				gameObject.transform.localPosition = base.transform.localPosition;
				num = 128f / base.transform.position.y;
			}
			else
			{
				gameObject.transform.Translate(Translation);
			}
			gameObject.GetComponent<Renderer>().material.SetFloat("_BumpAmt", 128f - num * 128f);
		}
	}
}
