/*
 * Static pass-throughs to Unity's PlayerPrefs for float, string and int values plus key checks and
 * deletion; each getter returns its default when the key is absent.
 */
using UnityEngine;

public class ConfigurationManager
{
  public static float GetFloat(string key, float defaultValue = 0)
  {
    return PlayerPrefs.GetFloat(key,defaultValue);  
  }
  
  public static string GetString(string key, string defaultValue = "") 
  {
    return PlayerPrefs.GetString(key, defaultValue);
  }
  
  public static int GetInt(string key, int defaultValue = 0) 
  {
    return PlayerPrefs.GetInt(key, defaultValue);
  }
  
  /// <summary>
  /// PlayerPrefs keeps writes in memory until Unity saves them, for example on a normal quit.
  /// </summary>
  public static void SetFloat(string key, float value)
  {
    PlayerPrefs.SetFloat(key, value);
  }

  public static void SetString(string key, string value) 
  {
    PlayerPrefs.SetString(key, value);
  }

  public static void SetInt(string key, int value) 
  {
    PlayerPrefs.SetInt(key, value);
  }

  public static bool HasKey(string key) {
    return PlayerPrefs.HasKey(key);
  }

  public static void DeleteKey(string key) {
    PlayerPrefs.DeleteKey(key);
  }
}
