/*
 * Sets a renderer's emission color and gain through one static MaterialPropertyBlock just before
 * the object renders, using power and braking flags that callers set. An unpowered light gives
 * black at zero gain. A powered light gives EmissionColor at EmissionLevel, except that a brake
 * light that is not braking keeps the color at zero gain.
 */
using UnityEngine;

public class VehicleLight : MonoBehaviour
{
    public Color EmissionColor;
    [Range(0.0f, 1.0f)] public float EmissionLevel = 0.25f;
    public bool IsBrakeLight;

    private Renderer _renderer;
    private bool _powered;
    private bool _braking;

    /// <summary>
    /// All lights share this block, but each one writes both properties before applying it, so no
    /// value from another light carries over.
    /// </summary>
    private static MaterialPropertyBlock _materialPropertyBlock;

    private void Awake()
    {
        _renderer = GetComponent<Renderer>();
        if (_materialPropertyBlock == null)
        {
            _materialPropertyBlock = new MaterialPropertyBlock();
        }
    }

    public void SetPowered(bool powered)
    {
        _powered = powered;
    }

    public void SetBraking(bool braking)
    {
        // Lights that are not brake lights ignore braking, so _braking stays false for them.
        if (!IsBrakeLight) return;

        _braking = braking;
    }

    void OnWillRenderObject()
    {
        float emissionLevel = 0f;

        Color emissionColor;
        if (_powered)
        {
            emissionColor = EmissionColor;
            if (_braking || !IsBrakeLight)
            {
                emissionLevel = EmissionLevel;
            }
        }
        else
        {
            emissionColor = Color.black;
        }

        _materialPropertyBlock.SetFloat("_EmissionGain", emissionLevel);
        _materialPropertyBlock.SetVector("_EmissionColor", emissionColor);

        _renderer.SetPropertyBlock(_materialPropertyBlock);
    }
}
