/*
 * Drives a non-positional ambient sound from the player's weather weight. Tick sets a target
 * volume and, when raycasting is on, a muffling multiplier. Update eases both each frame and
 * pushes their product to an ambient source. That source is created on the first audible Tick and
 * handed to Non3DSoundManager until Teardown removes it.
 */
using UnityEngine;

/// <summary>
/// Generates audio effects based upon current environment effector state, possible for exterior and interior - raycast option to listen for nearby interior effect or reverb maps
/// </summary>
public class SkyboxClientEffectAudio : SkyboxClientEffectSimple
{
    public EAmbientBlendType BlendType = EAmbientBlendType.Overlay;
    public AudioClip Clip;

    public float RaycastScale = 0.5f;
    public bool UseRaycast;
    public bool UseLocalWind;
    public Vector3 RaycastDirection;
    public LayerMask RaycastMask;

    private IAmbientSource _simpleAmbient;

    private float _currentVolume;
    private float _targetVolume;

    private float _currentVolumeMultiplier = 1f;
    private float _targetVolumeMultiplier = 1f;

    protected override void Initialise()
    {
        _currentVolumeMultiplier = 1f;
    }

    public override void Teardown()
    {
        if (_simpleAmbient != null)
        {
            Singleton<Non3DSoundManager>.Instance.RemoveAmbientSource(_simpleAmbient);
            // Cleared so that a later Tick creates and registers a fresh source.
            _simpleAmbient = null;
        }
    }

    public override void Tick(float deltaTime)
    {
        if (WeatherEffector.Player == null)
            return;

        _targetVolume = GetPlayerWeight();

        // Checks the eased volume, not the target. Update raises it toward the target, so after
        // about 0.04 s with a target of 1 it passes 0.01 and the source gets created.
        if (_currentVolume < 0.01f)
        {
            if (_simpleAmbient != null)
                _simpleAmbient.SetWeight(0);
            return;
        }        

        if (_simpleAmbient == null)
        {
            _simpleAmbient = new SimpleAmbientSource(BlendType, 0f).AddClip(Clip);
            Singleton<Non3DSoundManager>.Instance.AddAmbientSource(_simpleAmbient);
        }

        var playerPos = WeatherEffector.Player.transform.position;

        if (UseRaycast)
        {
            if (UseLocalWind)
            {
                // With local wind, the test is whether the player stands in this effector's wind;
                // outside it, the sound is scaled down.
                if (!Effector.IsInWind(playerPos))
                {
                    _targetVolumeMultiplier = RaycastScale;
                }
                else
                {
                    _targetVolumeMultiplier = 1f;
                }

            }
            else
            {
                Debug.DrawLine(playerPos, playerPos + RaycastDirection, new Color(1, 0, 0, 0.3f));
                RaycastHit hit;

                // A hit within 50 units along RaycastDirection from the player's position, such as
                // a roof overhead, scales the volume by RaycastScale (0.5 by default).
                if (Physics.Raycast(playerPos, RaycastDirection, out hit, 50, RaycastMask))
                {
                    _targetVolumeMultiplier = RaycastScale;
                }
                else
                {
                    _targetVolumeMultiplier = 1f;
                }

            }
        }            
    }

    private void Update()
    {
        // Volume moves at 0.25 per second, so a full fade from 0 to 1 takes 4 s. The multiplier
        // closes 10% of its gap per frame, so its speed depends on frame rate.
        _currentVolume = Mathf.MoveTowards(_currentVolume, _targetVolume, 0.25f * Time.deltaTime);
        _currentVolumeMultiplier = Mathf.Lerp(_currentVolumeMultiplier, _targetVolumeMultiplier, 0.1f);
      

        if (_simpleAmbient != null && !_simpleAmbient.Equals(null))
            _simpleAmbient.SetWeight(_currentVolume * _currentVolumeMultiplier);
    }

    private void OnDrawGizmos()
    {
        if (UseRaycast)
        {
            Gizmos.DrawLine(transform.position, transform.position + RaycastDirection);
        }
    }
}
