/*
 * Gives each T one static instance. Awake sets it, OnDestroy clears it if it is still this object,
 * and a missing instance is looked up with FindObjectOfType unless the application is quitting.
 */
using UnityEngine;

public class Singleton<T> : HurtMonoBehavior where T : Singleton<T>
{
	private static T _instance;
	private static bool _isQuitting;

	public static T Instance
	{
		get
		{
			if (_instance == null && !_isQuitting)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}

	public static bool HasInstance()
	{
		return _instance != null;
	}

	public static bool IsQuitting()
	{
		return _isQuitting;
	}

	public virtual void Awake()
	{
		_instance = (T)this;
	}

	public virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	protected virtual void OnApplicationQuit()
	{
		_isQuitting = true;
	}
}
