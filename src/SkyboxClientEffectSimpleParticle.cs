/*
 * Scales a particle system's emission by the player's weather weight, using the rate set on the
 * system at Initialise as the full-weight rate. Each Tick can also tint the cached child materials
 * by day colour, ambient sky light and a weight-based alpha curve. It can also turn the emitter
 * toward the player in the horizontal plane and snap it back to its parent when it is too far
 * away.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skybox effect client component to enable use of particle systems as fastoff gain tools for weather effectors or environment events
/// </summary>
public class SkyboxClientEffectSimpleParticle : SkyboxClientEffectSimple
{
    public Color DayColor;
    public bool ScaleAlpha = true;
    public bool TintOverTime = true;
    public bool LimitDistance;
    public bool RotateTowardsPlayerXZ;
    public bool UseAmbient = true;
    public bool Slave;
    public float DistanceLimit = 100;

    public AnimationCurve AlphaBias = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.75f, 1));
    public AnimationCurve ColorChange = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1f, 0f));

    private List<Material> _mats;

    private ParticleSystem _particleSystem;

    private float _targetEmissionRate;

    protected override void Initialise()
    {
        if (!_particleSystem)
            _particleSystem = GetComponent<ParticleSystem>();

        _targetEmissionRate = _particleSystem.GetEmissionRate();

        if (!ScaleAlpha && !TintOverTime)
            return;

        _mats = new List<Material>();
        var renderers = GetComponentsInChildren<Renderer>();
        for (var i = 0; i < renderers.Length; i++)
        {            
            // Reading material gives each renderer its own instance, so tinting affects only this
            // effect; the Contains check drops repeats.
            var mat = renderers[i].material;
            if (!_mats.Contains(mat) && mat)
                _mats.Add(mat);
        }       
    }

    public override void Teardown()
    {
        if(_particleSystem)
            _particleSystem.SetEmissionRate(0);        
    }

    public override void Tick(float time)
    {
        if(WeatherEffector.Player == null)
            return;

        var weight = GetPlayerWeight();
        
        

        // Below 0.01 emission stops, and tint, rotation and position are left as they were.
        if (weight < 0.01f)
        {
            _particleSystem.SetEmissionRate(0);
           
            return;            
        }

        var color = DayColor;

        if (UseAmbient)
            color = color * TOD_Sky.Instance.AmbientColor;

        if (ScaleAlpha)
            color = new Color(color.r, color.g, color.b, color.a * AlphaBias.Evaluate(GetPlayerWeight()));

        if (TintOverTime)
        {
            for (var i = 0; i < _mats.Count; i++)
            {
                _mats[i].SetColor("_TintColor", color);
            }
        }

        if (RotateTowardsPlayerXZ)
        {
            transform.LookAt(new Vector3(WeatherEffector.Player.transform.position.x, transform.position.y, WeatherEffector.Player.transform.position.z));
        }

        if (LimitDistance)
        {
            var diff = transform.position - WeatherEffector.Player.transform.position;
            var xzSq = diff.sqrMagnitude;
            // Compares squared lengths to avoid a square root: with DistanceLimit 100, the emitter
            // is moved back once the squared distance passes 10000.
            if (xzSq > DistanceLimit * DistanceLimit)
                transform.position = transform.parent.position + Offset;
        }

        // When Slave is set, this Tick leaves the rate alone; it is still zeroed below 0.01 weight
        // and on Teardown.
        if (!Slave)
            _particleSystem.SetEmissionRate(weight * _targetEmissionRate);
    }
}
