/*
 * Places one shared set of direction arrows at the ghost's anchor and lights one arrow for each
 * available rotation key. The current key's arrow gets CurrentArrowColor and the glow; the others
 * get OtherArrowColor. When one key or none is available, every image stays disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConstructionPrefabAnchorpointVisualiser : Singleton<ConstructionPrefabAnchorpointVisualiser>
{
  public Image AxisX;
  public Image AxisY;
  public Image AxisZ;
  public Image ForwardArrow;
  public Image BackArrow;
  public Image LeftArrow;
  public Image RightArrow;
  public Image UpArrow;
  public Image DownArrow;
  public Image Glow;

  public Color CurrentArrowColor;
  public Color OtherArrowColor;

  public void SetData (Vector3 position, sbyte currentKey, List<sbyte> allKeys)
  {
    this.transform.position = position;

    this.DisableAll();

    // A single option offers no choice, so nothing is shown after DisableAll.
    if (allKeys.Count <= 1)
    {
      return;
    }

    Image currentArrowFromRotKey = this.GetArrowFromRotKey(currentKey);
    currentArrowFromRotKey.enabled = true;
    currentArrowFromRotKey.color = this.CurrentArrowColor;

    Glow.enabled = true;
    // The glow copies the current arrow's world position and rotation so it sits over that arrow.
    Glow.transform.position = currentArrowFromRotKey.transform.position;
    Glow.transform.rotation = currentArrowFromRotKey.transform.rotation;
    
    for (int i = 0; i < allKeys.Count; i++)
    {
      sbyte key = allKeys[i];
      // Keys equal to currentKey are skipped, even repeated ones, so the current arrow keeps its
      // colour.
      if (key == currentKey)
      {
        continue;
      }

      Image arrowFromRotKey = this.GetArrowFromRotKey(key);
      arrowFromRotKey.enabled = true;
      arrowFromRotKey.color = this.OtherArrowColor;
    }
  }

  public void DisableAll()
  {
    this.AxisX.enabled = false;
    this.AxisY.enabled = false;
    this.AxisZ.enabled = false;
    this.ForwardArrow.enabled = false;
    this.BackArrow.enabled = false;
    this.LeftArrow.enabled = false;
    this.RightArrow.enabled = false;
    this.UpArrow.enabled = false;
    this.DownArrow.enabled = false;
    this.Glow.enabled = false;
  }

  private Image GetArrowFromRotKey (sbyte key)
  {
    // Only these six keys map to an arrow; any other key yields null.
    switch (key)
    {
      case 0:
        return this.BackArrow;
      case 8:
        return this.ForwardArrow;
      case 12:
        return this.LeftArrow;
      case 4:
        return this.RightArrow;
      case 3:
        return this.UpArrow;
      case 1:
        return this.DownArrow;
      default:
        return null;
    }
  }
}
