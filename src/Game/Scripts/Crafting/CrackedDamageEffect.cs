/*
 * Swaps crack textures on child mesh renderers according to how empty a fluid effect is when a
 * chosen entity event fires. The server sends chance = 1 − fraction full to other peers as a byte
 * percentage through RPC Q. Clients map that chance to a frame index and set the frame's diffuse
 * and normal textures whenever this object or a child renders.
 */
using UnityEngine;

public class CrackedDamageEffect : HurtMonoBehavior, IOnChildRenderReceiver
{

    /// <summary>
    /// Shared by all instances; each render sets both textures right before assigning the block, so
    /// one instance's values do not carry over to another.
    /// </summary>
    protected static MaterialPropertyBlock MaterialPropertyBlock;
    private EntityStats _entityStats;
    public EEntityEventType EventType = EEntityEventType.Damaged;
    public EEntityFluidEffectType FluidEffectType;
    private MeshRenderer[] _targetRenderers;
    public Texture2D[] CrackDiffuseMaps;
    public Texture2D[] CrackNormalMaps;

    private float _lastValue;
    private int _lastFrame;

    private void Awake()
    {
        if (MaterialPropertyBlock == null)
        {
            MaterialPropertyBlock = new MaterialPropertyBlock();
        }
        _entityStats = GetComponent<EntityStats>();
        _entityStats.OnEventPublished += OnOnEventPublished;

        _targetRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    public void OnNetInstantiate()
    {
        _lastValue = 0;
        _lastFrame = 0;
    }

    private void OnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType != EventType)
        {
            return;
        }
        var chance = 1 - _entityStats.GetFluidEffect(FluidEffectType).GetPercentFull();
        if (uLink.Network.isServer)
        {
            // The chance is truncated to a whole percent; e.g. 0.437 sends 43, and clients see
            // 0.43.
            RPC("Q", uLink.RPCMode.Others, (byte)(chance * 100f));
        }
        else
        {
            UpdateShader(chance);
        }
    }
    [uLink.RPC]
    public void Q(byte byteValue)
    {
        if (uLink.Network.isServer)
        {
            return;
        }
        var chance = ((float)byteValue) / 100;
        UpdateShader(chance);
    }

    private void UpdateShader(float value)
    {
        if (Mathf.Approximately(_lastValue, value))
        {
            return;
        }
        _lastValue = value;
        // E.g. value 0.5 with five diffuse maps picks frame RoundToInt(0.5×4) = 2; CrackNormalMaps
        // is indexed the same way.
        _lastFrame = Mathf.RoundToInt(_lastValue * (CrackDiffuseMaps.Length - 1));
    }

    private void OnWillRenderObject()
    {
        MaterialPropertyBlock.SetTexture("_CrackDiffuse", CrackDiffuseMaps[_lastFrame]);
        MaterialPropertyBlock.SetTexture("_CrackNormal", CrackNormalMaps[_lastFrame]);
        for (int i = 0; i < _targetRenderers.Length; i++)
        {
            _targetRenderers[i].SetPropertyBlock(MaterialPropertyBlock);
        }
    }

    public void OnDestroy()
    {
    }



    public void ChildRendered()
    {
        OnWillRenderObject();
    }
}
