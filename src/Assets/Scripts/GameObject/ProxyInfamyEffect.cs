/*
 * Tints a UI Text while the triggering effect is active and restores white on teardown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProxyInfamyEffect : BinaryEffectProxyBase {
    public Text Text;
    public Color Color;

    protected override void Activate() {
        Text.color = Color;
    }

    /// <summary>
    /// With no TearDown override, the base coroutine calls this right away, so the colour resets
    /// without delay.
    /// </summary>
    protected override void InstantTearDown() {
        Text.color = Color.white;
        IsTearingDown = false;
    }
}
