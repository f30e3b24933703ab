/*
 * On clients only, an endless coroutine sets random parameters on a child Animator every half
 * second: a tail trigger, an eye trigger and a head index. While the animator is disabled it waits
 * in ten-second steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using uLink;
using UnityEngine;
using Random = UnityEngine.Random;

public class CreatureSetRandomParams : UnityEngine.MonoBehaviour
{
    private WaitForSeconds _yeildAmount;
    private Animator _animator;
    private WaitForSeconds _slowYield;

    // Use this for initialization
    public void Start()
    {
        _yeildAmount = _yeildAmount ?? new WaitForSeconds(.5f);
        _slowYield = _slowYield ?? new WaitForSeconds(10);
        _animator = _animator ?? GetComponentInChildren<Animator>();

        if (uLink.Network.isClient)
        {
            StartCoroutine(AssignRandoms());
        }
    }

    public IEnumerator AssignRandoms()
    {
        while (true)
        {
            if (!_animator.enabled)
            {
                yield return _slowYield;
                continue;
            }

            // Random.value > 0.5 fires the tail trigger on about half the ticks; the eye test
            // below, > 0.4, fires on about 60%.
            if (Random.value > 0.5f)
            {
                _animator.SetTrigger("RandomTail");
            }

            if (Random.value > 0.4f)
            {
                _animator.SetTrigger("RandomEye");
            }



            // Flooring Random.Range(0, 2.2) gives 0 or 1 for draws below 2, and 2 only for the top
            // 0.2 of the range, about one tick in eleven.
            _animator.SetInteger("RandomHead", Mathf.FloorToInt(Random.Range(0, 2.2f)));

            yield return _yeildAmount;
        }
    }

    public void OnDestroy()
    {
        
    }

}
