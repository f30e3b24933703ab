/*
 * Client-side projected ripple that slides from Origin along Direction and snaps back once it has
 * gone DistanceToTravel. Awake gives the projector its own material copy and caches the focused
 * player's transform, and Start launches the one coroutine that does the rest. Each frame near the
 * player, travel progress sets height through SizeCurve and brightness through OpacityCurve, faded
 * by distance to the player; when far away the ripple hides and polls slowly.
 */
using System;
using System.Collections;
using UnityEngine;

public class Ripple : MonoBehaviour
{
    public Vector3 Offset = new Vector3(0f, 5f, 0f);

    public AnimationCurve OpacityCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f) });

    public AnimationCurve SizeCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 1f), new Keyframe(1f, 0.5f) });

    [HideInInspector]
    public Vector3 Origin;

    [HideInInspector]
    public Vector3 Direction;

    public float DistanceToTravel;

    private Material thisMat;

    public float Speed;

    public float TimeSpread = 2f;

    public float FadeStartDistance = 40f;

    public float FadeEndDistance = 50f;

    private Projector _projector;

    private Transform _transform;

    private Transform _player;

    /// <summary>
    /// Cached yield instructions for the coroutine's three polling rates: every frame, every second
    /// and every ten seconds.
    /// </summary>
    private WaitForEndOfFrame fastRefresh = new WaitForEndOfFrame();

    private WaitForSeconds midRefresh = new WaitForSeconds(1f);

    private WaitForSeconds slowRefresh = new WaitForSeconds(10f);

    /// <summary>
    /// The getter reads the colour's grayscale; the setter writes the same value to r, g and b, so
    /// a value written is the value read.
    /// </summary>
    public float Opacity
    {
        get
        {
            return this._projector.material.GetColor("_Color").grayscale;
        }
        set
        {
            if (!this._projector)
            {
                this._projector = base.GetComponent<Projector>();
            }
            this._projector.material.SetColor("_Color", new Color(value, value, value, 1f));
            // Disabling the projector at zero opacity skips drawing an invisible ripple.
            this._projector.enabled = !Mathf.Approximately(value, 0f);
        }
    }

    private void Awake()
    {
        if (!global::uLink.Network.isClient)
        {
            return;
        }
        if (!this._projector)
        {
            this._projector = base.GetComponent<Projector>();
        }
        this._transform = base.transform;
        // Copying the material lets this ripple change its colour without touching the material
        // shared with other projectors.
        this.thisMat = new Material(this._projector.material);
        this._projector.material = this.thisMat;
        this._player = Singleton<GameManager>.Instance.FocusedPlayer.transform;
    }

    private void Start()
    {
        if (!global::uLink.Network.isClient)
        {
            return;
        }
        this.StartCoroutine(this.UpdateRipple());
    }

    private IEnumerator UpdateRipple()
    {
        if (!global::uLink.Network.isClient)
        {
            yield break;
        }
        // A random delay of up to TimeSpread seconds staggers ripples spawned together.
        yield return new WaitForSeconds(UnityEngine.Random.value * this.TimeSpread);
        base.transform.position = this.Origin;
        base.transform.LookAt(base.transform.position + this.Direction);
        // Keeps the yaw toward Direction but pitches the projector 90 degrees so it points down.
        base.transform.eulerAngles = new Vector3(90f, base.transform.eulerAngles.y, 90f);
        while (true)
        {
            // Squared distances avoid a square root; every threshold below is squared to match.
            float distToPlayer = Vector3.SqrMagnitude(this._transform.position - this._player.transform.position);
            if (distToPlayer <= this.FadeEndDistance * this.FadeEndDistance)
            {
                float dist = Vector3.SqrMagnitude(this._transform.position - new Vector3(this.Origin.x, base.transform.position.y, this.Origin.z));
                // Progress is a ratio of squared distances, so halfway along gives t = 0.25, not
                // 0.5.
                float t = dist / (this.DistanceToTravel * this.DistanceToTravel);
                Vector3 newPos = this._transform.position + Time.deltaTime * this.Speed * this.Direction;
                this._transform.position = new Vector3(newPos.x, this.Origin.y + this.SizeCurve.Evaluate(t), newPos.z);
                if (dist > this.DistanceToTravel * this.DistanceToTravel)
                {
                    // Past the travel distance the ripple jumps back to Origin and starts again.
                    this._transform.position = this.Origin;
                }
                this.Opacity = this.OpacityCurve.Evaluate(t);
                if (distToPlayer > this.FadeStartDistance * this.FadeStartDistance)
                {
                    // Fades linearly in squared distance. With FadeStart 40 and FadeEnd 50, a
                    // player at 45 gives (2025 - 1600) / 900 ≈ 0.47, so opacity is scaled by about
                    // 0.53.
                    this.Opacity = this.Opacity * (1f - (distToPlayer - this.FadeStartDistance * this.FadeStartDistance) / (this.FadeEndDistance * this.FadeEndDistance - this.FadeStartDistance * this.FadeStartDistance));
                }
                yield return this.fastRefresh;
            }
            else
            {
                // Checking enabled first means opacity is zeroed only once on leaving range.
                if (this._projector.enabled)
                {
                    this.Opacity = 0f;
                }
                // Beyond twice the squared end distance (about 70.7 units when FadeEndDistance is
                // 50) it polls every ten seconds, otherwise every second.
                if (distToPlayer > this.FadeEndDistance * this.FadeEndDistance * 2f)
                {
                    yield return this.slowRefresh;
                }
                else
                {
                    yield return this.midRefresh;
                }
            }
        }
    }
}
