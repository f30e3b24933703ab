/*
 * Adds nothing to HurtMonoBehavior; its Start method is empty.
 */
using UnityEngine;
using Assets.Scripts.Core;

public class VehicleDamage : HurtMonoBehavior
{
    public void Start()
    {
    }

}
