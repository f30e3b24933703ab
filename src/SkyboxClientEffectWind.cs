/*
 * Contributes this effect's Wind vector, scaled by the player's current weather weight, to
 * WindManager, which polls GetPlayerWind and sums all contributors. Only clients register; servers
 * skip it.
 */
using UnityEngine;

public class SkyboxClientEffectWind : SkyboxClientEffectSimple, IWindContributor
{
    public Vector3 Wind;
    private float _windCoefficient;

    protected override void Initialise()
    {
        if (uLink.Network.isServer)
            return;
        if (Singleton<WindManager>.HasInstance())
            Singleton<WindManager>.Instance.RegisterWindContributor(this);
    }

    public override void Teardown()
    {
        if (Singleton<WindManager>.HasInstance())
            Singleton<WindManager>.Instance.DeregisterWindContributor(this);
    }

    private void OnDestroy()
    {
        // Removing an item that is not in the list does nothing, so running this after Teardown
        // has no further effect.
        if(Singleton<WindManager>.HasInstance() && !uLink.Network.isServer)
            Singleton<WindManager>.Instance.DeregisterWindContributor(this);
    }

    public override void Tick(float deltaTime)
    {
    }

    public Vector3 GetPlayerWind()
    {
        _windCoefficient = GetPlayerWeight();
        return Wind * _windCoefficient;
    }
}
