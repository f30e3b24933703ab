/*
 * Sets event data from a string or GameObject source, returning an IDirectorEvent.
 */
using UnityEngine;

public interface IInstantiateEvent
{
	IDirectorEvent SetData(string source, Vector3 position, Quaternion rotation);
	IDirectorEvent SetData(GameObject source, Vector3 position, Quaternion rotation);
}
