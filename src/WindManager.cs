/*
 * Every ThinkSpeed seconds, sums AmbientWind and each registered contributor's wind. It then turns
 * the WindZone on this object to face that direction and sets its strength, turbulence and pulse
 * from the total's magnitude.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindManager : Singleton<WindManager>
{
    public Vector3 AmbientWind;
    public float ThinkSpeed = 0.1f;

    private WindZone _windZone;
    private List<IWindContributor> _windContributors;

    override public void Awake()
    {
        base.Awake();

        _windZone = GetComponent<WindZone>();
        _windContributors = new List<IWindContributor>();

        // ThinkSpeed is read once here, so later changes do not alter the repeat rate.
        InvokeRepeating("Think", ThinkSpeed, ThinkSpeed);
    }


    private void Think()
    {
        if(_windContributors == null)
            return;

        var newWind = AmbientWind;

        for (var i = 0; i < _windContributors.Count; i++)
        {
            newWind += _windContributors[i].GetPlayerWind(); 
        }

        // A zero vector has no direction, so in that case the zone keeps its last rotation.
        if (newWind.magnitude > 0)
        {
            _windZone.transform.rotation = Quaternion.LookRotation(newWind);
        }

        var windMag = newWind.magnitude;
        // For example, a total magnitude of 2 gives main 2.4, turbulence 1.2, pulse magnitude 0.8
        // and pulse frequency 6.
        _windZone.windMain = (windMag)*1.2f;
        _windZone.windTurbulence = windMag * 0.6f;
        _windZone.windPulseMagnitude = windMag * 0.4f;
        _windZone.windPulseFrequency = windMag * 3;
    }

    public void RegisterWindContributor(IWindContributor windContributor)
    {
        _windContributors.Add(windContributor);
    }

    public void DeregisterWindContributor(IWindContributor windContributor)
    {
        _windContributors.Remove(windContributor);
    }
}
