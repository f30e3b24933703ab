/*
 * Lets a creature fire a networked, lobbed projectile. On the server, PreAttack instantiates the
 * projectile, fixes an aim point with lead and random spread, and sends both to clients through
 * the PP RPC. AttackServer then launches the projectile toward that point, loading one first if
 * none is held. On clients, AttackClient launches whatever projectile PP delivered. Every launch
 * clears the held projectile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RangedCreatureAttackBehavior : NetworkEntityComponentBase, ICreatureAttackBehavior
{
    public Vector3 LaunchPosition;

    private Transform _transform;

    public string Projectile;

    public UnityEngine.Audio.AudioMixerGroup MixerChannel;

    private IProjectile _loadedProjectile;

    private Vector3 _lockedTarget;
    public float InaccuracyRange = 5f;
    public float MaxFireVelocity = 20;
    public float XVelocityTarget = 6;
    public float HitVelocity = 10;

    public void Awake()
    {
        _transform = transform;
    }

    public void OnDead()
    {
    }

    public IList<IEntityEffect> EntityEffects { get; set; }

    /// <summary>
    /// Starts the creature's attack on the server.
    /// </summary>
    public bool AttackServer(Vector3 target, Vector3 targetVelocity)
    {
        var launchLocation = _transform.position + _transform.rotation*LaunchPosition;

        var fireVel = CalculateShotVelocity(launchLocation, _lockedTarget);

        if (_loadedProjectile == null)
        {
            _loadedProjectile = LoadProjectile(target, targetVelocity);
        }

        // The source passed to Launch is this creature, which must have a NetworkView for the
        // server projectile's launch RPC.
        _loadedProjectile.Launch(launchLocation, Quaternion.LookRotation(fireVel), fireVel, gameObject);
        _loadedProjectile = null;
        return false;
    }

    
    /// <summary>
    /// Ends the creature's attack on the client.
    /// </summary>
    public void AttackClient(Vector3 target, Vector3 targetVelocity, bool doAnimation = true)
    {
        var launchLocation = _transform.position + _transform.rotation * LaunchPosition;
        var fireDir = CalculateShotVelocity(launchLocation, _lockedTarget);

        if (_loadedProjectile != null)
        {
            _loadedProjectile.Launch(launchLocation, Quaternion.LookRotation(fireDir), fireDir, gameObject);
        }
        
        _loadedProjectile = null;
    } 
    
    public void PreAttack(Vector3 target, Vector3 targetVelocity)
    {
        if (uLink.Network.isServer)
        {
            _loadedProjectile = LoadProjectile(target, targetVelocity);
            // Clients receive the projectile's view id and the aim point, so their AttackClient
            // fires the same shot.
            this.RPC("PP", uLink.RPCMode.Others, _loadedProjectile.GetGameObject().uLinkNetworkView().viewID, _lockedTarget);
        }
    }

    private IProjectile LoadProjectile(Vector3 target, Vector3 targetVelocity)
    {
        // The prefab named by Projectile must carry NetworkEntityManagerProjectileServer. It is
        // spawned at the origin and later placed by Launch.
        var projNetInt =
            Singleton<HNetworkManager>.Instance.NetInstantiate(Projectile, Vector3.zero, Quaternion.identity,
                GameManager.GetSceneTime()).GetComponent
                    <NetworkEntityManagerProjectileServer>();

        var impactBehaviour = projNetInt.GetImpactBehavior();
        // The impact behaviour gets this creature's effect list itself, not a copy.
        impactBehaviour.EntityEffects = EntityEffects;

        var launchLocation = _transform.position + _transform.rotation*LaunchPosition;



        // Half the time the lead is computed for a projectile speed of 50–80% of XVelocityTarget,
        // otherwise for the full speed. A random point inside the unit circle, passed through x0z
        // and scaled by InaccuracyRange, is then added.
        var rndValue = Random.value > 0.5f;
        _lockedTarget = target + 
                        Mathfx.CalculateInterceptCourse(target, targetVelocity, launchLocation, XVelocityTarget*(rndValue ? Random.Range(0.5f, 0.8f) : 1), 10) +
                        Random.insideUnitCircle.x0z()*InaccuracyRange;

        return projNetInt;
    }

    public void BeginConstantAttack()
    {
    }

    public void EndConstantAttack()
    {
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position + transform.rotation * LaunchPosition, 0.3f);
    }

    [uLink.RPC]
    public void PP(uLink.NetworkViewID projectile, Vector3 lockedTarget)
    {
        // Only clients act on PP. If the projectile view is not found, nothing is stored and
        // AttackClient has no projectile to launch.
        if (uLink.Network.isServer)
        {
            return;
        }

        var projView = Singleton<HNetworkManager>.Instance.FindView(projectile);

        if (projView == null)
        {
            return;
        }

        _lockedTarget = lockedTarget;

        _loadedProjectile = projView.GetComponentByInterface<IProjectile>();
        

    }

    // Assumes the launch point is at zero velocity, equal to the target X and Z
    // and calculates an appropriate X velocity and Y drop
    public Vector3 CalculateShotVelocity(Vector3 source, Vector3 target)
    {
        // totalTime is the straight-line distance over XVelocityTarget, so the forward speed
        // returned equals XVelocityTarget, and yVelocity solves the drop under a gravity of 25.
        // For example, source (0,0,0), target (12,0,0) and XVelocityTarget 6 give t = 2 and
        // yVelocity = (0 + 0.5*25*4 - 0)/2 = 25, so the result is (6,25,0). Source and target must
        // differ, or the zero time gives NaN.
        var difference = target - source;

        var magnitude = difference.magnitude;

        var totalTime = magnitude/XVelocityTarget;

        var xVelocity = (magnitude/totalTime);

        var gravity = 25f;

        var yVelocity = (target.y + (0.5f*gravity*totalTime*totalTime) - source.y)/totalTime;

        return
            Quaternion.LookRotation(new Vector3(target.x - source.x, 0, target.z - source.z))*
            new Vector3(0, yVelocity, xVelocity);
    }
}
