/*
 * Defines a crafter server machine that holds references to on and off buttons and runs the base
 * crafter update each frame.
 */
using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// Fabricator
/// </summary>
public class FabricatorMachine : CrafterServer
{
    public OnOffButton OnButton;
    public OnOffButton OffButton;

    public override void Update()
    {
        base.Update();
        if (OnButton && OffButton)
        {
        }
    }
}
