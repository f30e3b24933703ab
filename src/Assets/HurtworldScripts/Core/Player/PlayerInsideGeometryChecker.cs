/*
 * Kills a player found inside rock. The owning client tests the point CheckOffset above its
 * position every CheckInterval seconds and reports a hit to the server by RPC. The server reruns
 * the same test on its own transform and sets health to zero only if that test also hits.
 */
using UnityEngine;

public class PlayerInsideGeometryChecker : HurtMonoBehavior
{
    public float CheckInterval = 5f;
    public Vector3 CheckOffset = Vector3.up;

    private float _nextCheck;
    private EntityStats _stats;

    public void Awake()
    {
        _stats = GetComponent<EntityStats>();
    }

    public void Update()
    {
        // Servers and non-owning clients never test, and the owner tests at most once per
        // interval.
        if (uLink.Network.isServer || !networkView.isMine || Time.time < _nextCheck)
        {
            return;
        }

        _nextCheck = Time.time + CheckInterval;
        if (PhysicsHelpers.IsInRock(transform.position + CheckOffset, false))
        {
            RPC("RPCConfirmInsideRock", uLink.RPCMode.Server);
        }
    }

    public void RPCConfirmInsideRock()
    {
        if (!uLink.Network.isServer || !PhysicsHelpers.IsInRock(transform.position + CheckOffset, false))
        {
            return;
        }

        Debug.Log("Player " + name + " confirmed inside geometry at " + transform.position + ", killing");
        if (_stats != null)
        {
            IEntityFluidEffect health = _stats.GetFluidEffect(EEntityFluidEffectType.Health);
            if (health != null)
            {
                health.SetValue(0f);
            }
        }
    }
}
