/*
 * Named window with open, close and its GameObject.
 */
using UnityEngine;

public interface ISimpleWindow
{
	string WindowName { get; }

	void Close();

	void Open();

	GameObject GetGameObject();
}
