/*
 * Base component whose drawback and launch hooks do nothing until overridden.
 */
using UnityEngine;

public class DrawBackAdapter : MonoBehaviour
{
  public virtual void SetDrawback(bool drawing)
  {

  }

  public virtual void Launch()
  {

  }
}
