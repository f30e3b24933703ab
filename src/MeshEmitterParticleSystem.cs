/*
 * Turns a ParticleSystem into a manual emitter. Awake stores its emission rate as a base particle
 * count and sets emission to zero, and callers then burst particles at a point or over a mesh's
 * surface. Both methods map a size through ScaleBounds into a 0–1 value, which then picks the
 * particle count from CountScale and the start-size multiplier from StartSizeScale.
 */
using UnityEngine;

/// <summary>
/// Wrapper for mesh emission on unity particle systems
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class MeshEmitterParticleSystem : MonoBehaviour {
	private ParticleSystem _particleSystem;
	/// <summary>
	/// Holds the base particle count per burst, taken from the emission rate in Awake.
	/// </summary>
	private float Amount;
	private Transform _transform;
	/// <summary>
	/// Defines the size range mapped onto 0–1; sizes outside it clamp to the ends.
	/// </summary>
	public Vector2 ScaleBounds = new Vector2(1,1);
	public Vector2 CountScale = new Vector2(1,1);
	public Vector2 StartSizeScale = new Vector2(1f, 1f);
	public Vector3 StartVelocityAdditive = new Vector3(0, 0, 0);

	private void Awake()
	{
		_particleSystem = GetComponent<ParticleSystem>();
		Amount = _particleSystem.GetEmissionRate();
		_particleSystem.SetEmissionRate(0);
		_transform = transform;
	}

	public void EmitFromPoint(Vector3 point)
	{
		float size = 1;
		size *= transform.lossyScale.x;
		// For example, ScaleBounds (1,2) and an x scale of 1.5 give 0.5; with CountScale (1,3) and
		// Amount 10, that is 20 particles.
		float Normalized = Mathf.InverseLerp(ScaleBounds.x, ScaleBounds.y, size);
		int count = (int)(Amount * Mathf.Lerp(CountScale.x, CountScale.y, Normalized));
		float startSize = Mathf.Lerp(StartSizeScale.x, StartSizeScale.y, Normalized);

		for (int i = 0; i < count; i++)
		{
			_particleSystem.Emit(new ParticleSystem.EmitParams()
			{
				position = point + (UnityEngine.Random.insideUnitSphere*0.3f),
				velocity = UnityEngine.Random.insideUnitSphere * _particleSystem.startSpeed + StartVelocityAdditive,
				startSize = _particleSystem.startSize * startSize,
				startLifetime = _particleSystem.startLifetime,
				startColor = _particleSystem.startColor
			}, 1);
		}
	}

	public void EmitFromMesh(Mesh shape)
	{
		// Skips emission when this emitter is more than 20 units from the camera, since 400 is 20
		// squared.
		if ((_transform.position - CameraManager.Instance.transform.position).sqrMagnitude > 400)
		{
			return;
		}
		// The size is the length of the mesh bounds' diagonal times this emitter's x scale.
		var size = shape.bounds.size.magnitude;
		size *= transform.lossyScale.x;
		float Normalized = Mathf.InverseLerp(ScaleBounds.x, ScaleBounds.y, size);
		int count = (int)(Amount * Mathf.Lerp(CountScale.x, CountScale.y, Normalized));
		float startSize = Mathf.Lerp(StartSizeScale.x, StartSizeScale.y, Normalized);
		var mesh = shape;
		var vertices = mesh.vertices;
		var triangles = mesh.triangles;
		// Caps the burst at 250 particles per call.
		count = Mathf.Min(count, 250);

		// Vertices are in mesh space and are placed with this emitter's transform, not the
		// transform of whatever object owns the mesh.
		Matrix4x4 localToWorld = _transform.localToWorldMatrix;

		for (int i = 0; i < count; i++)
		{
			//select triangle
			int triangle = UnityEngine.Random.Range(0, triangles.Length / 3);
			// Triangles are picked by index with equal chance regardless of their area; the mesh
			// needs at least one triangle.
			int iA = triangles[triangle * 3];
			int iB = triangles[triangle * 3 + 1];
			int iC = triangles[triangle * 3 + 2];
			Vector3 A = vertices[iA];
			Vector3 B = vertices[iB];
			Vector3 C = vertices[iC];

			//get random point ON the triangle
			//http://mathworld.wolfram.com/TrianglePointPicking.html
			float r1 = UnityEngine.Random.Range(0f, 1f);
			float r2 = UnityEngine.Random.Range(0f, 1f);
			float r3 = UnityEngine.Random.Range(0f, 1f);
			//normalize
			float sum = r1 + r2 + r3;
			// Dividing by the sum makes the three weights add to 1, so the point lies on the
			// triangle: 0.5, 0.5 and 1.0 become 0.25, 0.25 and 0.5.
			r1 /= sum;
			r2 /= sum;
			r3 /= sum;
			Vector3 position = A * r1 + B * r2 + C * r3;
			//then transform to world space
			position = localToWorld.MultiplyPoint(position);
			_particleSystem.Emit(new ParticleSystem.EmitParams()
			{
				position = position,
				velocity = UnityEngine.Random.insideUnitSphere * _particleSystem.startSpeed + StartVelocityAdditive,
				startSize = _particleSystem.startSize * startSize,
				startLifetime = _particleSystem.startLifetime,
				startColor = _particleSystem.startColor
			}, 1);
		}
	}
}
