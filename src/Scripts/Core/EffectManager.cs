/*
 * Plays client-side particle and sound effects, either called directly or through RPC handlers
 * that skip the server. A shared per-frame budget limits the work: AccumEffect counts effects and
 * Update resets the count each frame, so most emitters drop requests once the budget is spent.
 * Particle systems are reused rather than spawned, by moving their transform to the hit point and
 * calling Emit. Static helpers reach state through the singleton instance, which must exist and
 * have run Start before StandardPuff reads the camera.
 */
using UnityEngine;
using UnityEngine.Audio;
using uLink;
using Network = uLink.Network;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using RPC = uLink.RPC;

public class EffectManager : Singleton<EffectManager>
{
	/// <summary>
	/// Compared with a squared distance, so 900 means 30 units: an impact more than 30 units from
	/// the camera uses the large effect variant.
	/// </summary>
	public static int LargeDistance = 900;

	public ParticleSystem ExplodeParticles;

	public ParticleSystem TreePuff;

	public ParticleSystem RockPuff;

	public ParticleSystem WaterSplash;

	public MeshEmitterParticleSystem[] BuildPuffItems;

	public OneShotParticleEffect[] MaterialImpacts;

	public OneShotParticleEffect[] MaterialImpactsLarge;

	/// <summary>
	/// Because AccumEffect tests after incrementing, a value of 5 lets four effects through each
	/// frame.
	/// </summary>
	public int EffectsPerFrame = 5;

	public int EffectAccum;

	public AudioMixerGroup SFXMixerGroup;

	private Transform _camera;

	/// <summary>
	/// Spends one unit of budget and reports whether the effect may play; the counter keeps rising
	/// on refused calls until Update zeroes it.
	/// </summary>
	public static bool AccumEffect()
	{
		Singleton<EffectManager>.Instance.EffectAccum++;
		return Singleton<EffectManager>.Instance.EffectAccum < Singleton<EffectManager>.Instance.EffectsPerFrame;
	}

	public void Start()
	{
		_camera = Singleton<CameraManager>.Instance.transform;
	}

	public void Update()
	{
		EffectAccum = 0;
	}

	public static void StandardPuff(EMaterialType type, Vector3 position, Vector3 normal)
	{
		if (!AccumEffect())
		{
			return;
		}
		// Both arrays are indexed by the enum's integer value, so each must hold an entry for
		// every EMaterialType passed in.
		OneShotParticleEffect oneShotParticleEffect = (((Singleton<EffectManager>.Instance._camera.position - position).sqrMagnitude > LargeDistance) ? Singleton<EffectManager>.Instance.MaterialImpactsLarge[(int)type] : Singleton<EffectManager>.Instance.MaterialImpacts[(int)type]);
		// Quaternion.LookRotation cannot build a rotation from a zero vector, so a missing normal
		// falls back to pointing up.
		if (Mathf.Approximately(normal.magnitude, 0f))
		{
			Debug.LogWarning("Normal was zero");
			normal = Vector3.up;
		}
		oneShotParticleEffect.Trigger(position, Quaternion.LookRotation(normal));
	}

	[RPC]
	public void SPR(EMaterialType type, Vector3 position, Vector3 normal)
	{
		if (Network.isClient)
		{
			StandardPuff(type, position, normal);
		}
	}

	public static void Explode(Vector3 position, Vector3 normal, float strength = 1f)
	{
		if (AccumEffect())
		{
			// Moving and aiming the parent carries the emitter with it; one shared system serves
			// every explosion.
			Singleton<EffectManager>.Instance.ExplodeParticles.transform.parent.position = position;
			Singleton<EffectManager>.Instance.ExplodeParticles.transform.parent.rotation = Quaternion.LookRotation(normal);
			Singleton<EffectManager>.Instance.ExplodeParticles.Emit(1000);
		}
	}

	public void PuffTree(Vector3 position, Quaternion rotation)
	{
		if (AccumEffect())
		{
			Singleton<EffectManager>.Instance.TreePuff.transform.parent.rotation = rotation;
			Singleton<EffectManager>.Instance.TreePuff.transform.parent.position = position;
			Singleton<EffectManager>.Instance.TreePuff.Emit(50);
			// Sound is optional: without an AudioClipManager the particles still play, and tree
			// impacts use half volume.
			if (Singleton<AudioClipManager>.HasInstance())
			{
				Singleton<AudioClipManager>.Instance.PlayClipFromPool(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.TreeGroundImpact), position, 0.5f, SFXMixerGroup);
			}
		}
	}

	public void PuffRock(Vector3 position)
	{
		// An unassigned RockPuff exits before AccumEffect, so it spends no budget and plays no
		// sound.
		if (!Singleton<EffectManager>.Instance.RockPuff)
		{
			return;
		}
		if (AccumEffect())
		{
			Singleton<EffectManager>.Instance.RockPuff.transform.parent.position = position;
			Singleton<EffectManager>.Instance.RockPuff.Emit(50);
			if (Singleton<AudioClipManager>.HasInstance())
			{
				Singleton<AudioClipManager>.Instance.PlayClipFromPool(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.RockCrumble), position, 1f, SFXMixerGroup);
			}
		}
	}

	/// <summary>
	/// Named to match the string EffectManagerServer.ExplodeServer sends; the sender info is
	/// ignored and the default strength is used.
	/// </summary>
	public void RPCExplode(Vector3 position, Vector3 normal, NetworkMessageInfo info)
	{
		Explode(position, normal);
	}

	[RPC]
	public void TakeDamage(Vector3 fromDirection, float amount)
	{
		// Skipped on the server; otherwise handed unchanged to DamageEffect.
		if (!Network.isServer)
		{
			Singleton<DamageEffect>.Instance.TakeDamage(fromDirection, amount);
		}
	}

	[RPC]
	public void PlaySoundFromGroup(Vector3 position, ESoundGroupType type, float volume)
	{
		if (!Network.isServer && Singleton<AudioClipManager>.HasInstance())
		{
			Singleton<AudioClipManager>.Instance.PlayClipFromPool(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(type), position, volume, SFXMixerGroup);
		}
	}

	public void RPCPuffTree(Vector3 position, Quaternion normal, NetworkMessageInfo info)
	{
		PuffTree(position, normal);
	}

	public static void PuffWater(Vector3 position, Quaternion normal)
	{
		if (AccumEffect())
		{
			// Unlike the other puffs this moves the splash system's own transform rather than its
			// parent, and emits just two particles.
			Singleton<EffectManager>.Instance.WaterSplash.transform.position = position;
			Singleton<EffectManager>.Instance.WaterSplash.transform.rotation = normal;
			Singleton<EffectManager>.Instance.WaterSplash.Emit(2);
		}
	}

	public void BuildPuffClient(Vector3 position, Quaternion rotation, Vector3 scale, Mesh mesh)
	{
		if (!AccumEffect())
		{
			return;
		}
		// One budget unit covers the whole loop; each emitter's parent takes the placed object's
		// position, rotation and scale before emitting from the given mesh.
		for (int i = 0; i < BuildPuffItems.Length; i++)
		{
			MeshEmitterParticleSystem meshEmitterParticleSystem = BuildPuffItems[i];
			meshEmitterParticleSystem.transform.parent.position = position;
			meshEmitterParticleSystem.transform.parent.rotation = rotation;
			meshEmitterParticleSystem.transform.parent.localScale = scale;
			meshEmitterParticleSystem.EmitFromMesh(mesh);
		}
	}

	public void BuildSoundClient(Vector3 position)
	{
		if (Singleton<AudioClipManager>.HasInstance())
		{
			Singleton<AudioClipManager>.Instance.PlayClipFromPoolPriority(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.BuildPlacement), position);
		}
	}

	[RPC]
	public void CarImpact(Vector3 position, Quaternion normal, float scale, NetworkMessageInfo info)
	{
		// Light impacts only make sound: scale 0.5 skips particles and plays the clip at volume
		// 0.5, while 0.8 also emits from each build-puff emitter. No budget is spent here.
		if (scale > 0.6)
		{
			for (int i = 0; i < BuildPuffItems.Length; i++)
			{
				MeshEmitterParticleSystem meshEmitterParticleSystem = BuildPuffItems[i];
				meshEmitterParticleSystem.transform.parent.position = position;
				meshEmitterParticleSystem.EmitFromPoint(position);
			}
		}
		if (Singleton<AudioClipManager>.HasInstance())
		{
			Singleton<AudioClipManager>.Instance.PlayClipFromPool(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.VehicleImpact), position, scale);
		}
	}

	public static void PlayLargeEffect(Vector3 position, Vector3 forwardOrientation, EMaterialType type)
	{
		// Always uses the large variant and skips both the budget and the camera-distance choice.
		if (!Network.isServer)
		{
			Singleton<EffectManager>.Instance.MaterialImpactsLarge[(int)type].Trigger(position, Quaternion.LookRotation(forwardOrientation));
		}
	}

	[RPC]
	private void NakedRagdoll(Vector3 position, Vector3 forwardDirection, Vector3 force)
	{
		// The ragdoll is placed and set up before SetActive, and the impulse is applied only after
		// it is active.
		GameObject pooledObject = Singleton<GameObjectPool>.Instance.GetPooledObject(EPooledObjectType.PlayerRagdoll);
		Transform transform = pooledObject.transform;
		transform.position = position;
		transform.rotation = Quaternion.LookRotation(forwardDirection);
		pooledObject.GetComponent<CharacterMeshManager>().OnNetInstantiate();
		pooledObject.SetActive(true);
		RagdollManager.ApplyImpactForce(transform, null, force, 1f);
	}

	[RPC]
	private void HeadshotClient(Vector3 position, Vector3 velocity)
	{
		if (!Network.isServer)
		{
			// Fixed slot 3 of the large impacts, triggered without the budget check.
			MaterialImpactsLarge[3].Trigger(position, Quaternion.LookRotation(velocity));
		}
	}

	[RPC]
	private void Destruction(Vector3 position, byte materialType)
	{
		if (!Network.isServer)
		{
			// The material arrives as a byte and is cast back to EMaterialType to pick its
			// destruction sound.
			Singleton<AudioClipManager>.Instance.PlayClipFromPool(Singleton<AudioClipManager>.Instance.GetDestroySound((EMaterialType)materialType), position, 1f, SFXMixerGroup);
		}
	}
}
