/*
 * Drives a button's emissive glow from its power and broken state, which are set through
 * SetPowered or SetPowsered and through Broken and Fixed machine messages. On each render an
 * on-button glows at full Luminance while powered, and an off-button blinks only while it is both
 * powered and broken; in every other case emission is zero.
 */
using UnityEngine;

public class OnOffButton : MonoBehaviour, IClientMachineComponent
{
    #region Public Members
    public bool IsOnButton;
    public float Luminance = 3f;
    #endregion

    #region Private Members
    /// <summary>
    /// The block is static, so all buttons share it and each Awake replaces it with a new one; each
    /// render refills both floats before applying it.
    /// </summary>
    private static MaterialPropertyBlock _materialPropertyBlock;
    private Renderer _renderer;
    private bool _broken;
    private bool _powered;
    #endregion

    #region MonoBehaviour Methods
    private void Awake()
    {
        _renderer = GetComponent<Renderer>();
        _materialPropertyBlock = new MaterialPropertyBlock();
    }

    //There is no init on network stuff
    public void OnEnable()
    {
        _broken = false;
        _powered = false;
    }

    public void SetPowered(bool powered)
    {
        _powered = powered;
    }

    private void OnWillRenderObject()
    {
        float strength = 0f;
        if (IsOnButton)
        {
            if (_powered)
            {
                strength = Luminance;
            }
        }
        else if (_powered && _broken)
        {
            // Sin(time*5) clamped to 0..1 is zero for half of each cycle of about 1.26 seconds, so
            // the glow pulses and then goes dark.
            strength = Luminance * Mathf.Clamp01(Mathf.Sin(Time.time * 5));

        }

        _materialPropertyBlock.SetFloat("_EmissionStrength", strength);
        _materialPropertyBlock.SetFloat("_EmissionGain", strength);
        _renderer.SetPropertyBlock(_materialPropertyBlock);
    }
    #endregion

    #region Public Methods

    public void SetPowsered(bool powered)
    {
        _powered = powered;
    }

    public void SendMachineMessage(EMachineMessage message, object param = null)
    {
        switch (message)
        {
            case EMachineMessage.Broken:
                _broken = true;
                break;
            case EMachineMessage.Fixed:
                _broken = false;
                break;
        }
    }
    #endregion
}
