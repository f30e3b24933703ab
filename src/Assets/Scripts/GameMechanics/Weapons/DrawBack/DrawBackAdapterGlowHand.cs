/*
 * Plays the particle system while drawing and stops it 0.14 seconds after release through a
 * coroutine; launching has no effect.
 */
using System.Collections;
using UnityEngine;

public class DrawBackAdapterGlowHand : DrawBackAdapter
{
  ParticleSystem _particles;

  public void Start()
  {
    _particles = GetComponent<ParticleSystem>();
  }

  public override void SetDrawback(bool drawing)
  {
    if (drawing) {
      _particles.Play();
    }
    else {
      StartCoroutine(DelayStop());
    }
  }

  public IEnumerator DelayStop() {
    yield return new WaitForSeconds(0.14f);
    _particles.Stop();
  }

  public override void Launch()
  {
  }
}
