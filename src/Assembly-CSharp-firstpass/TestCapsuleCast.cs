/*
 * Each frame this component sweeps a shape from its own position toward TargetPoint and records
 * whether something was hit and where. The shape is a sphere when UseSphereCast is set, a ray when
 * only UseRaycast is set, and a capsule otherwise. OnDrawGizmos draws the start and target shapes
 * in yellow, the stopping position in red, and a line between the lower points whose color shows
 * the hit state. The capsule end points _point1 and _point2 are set only by
 * CalculateCapsulePoints, which here is called from OnDrawGizmos.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class TestCapsuleCast : MonoBehaviour
{
	private Transform _transform;
	private Vector3 _point1;
	private Vector3 _point2;
	public bool UseSphereCast;
	public bool UseRaycast;
	public Transform TargetPoint;
	public float Radius = 0.5f;
	public float StepHeight = 0.1f;
	public float SkinWidth = 0.08f;
	public float OvershootAmount = 0.5f;
	public Vector3 Center = new Vector3(0f, 0.93f, 0f);
	public float Height = 1.7f;
	private Vector3 _gizmoLoc;
	private bool _isHitting;
	public int NumBumps = 4;

	public TestCapsuleCast()
	{
	}

	public void CalculateCapsulePoints()
	{
		// The end points are the sphere centres of the capsule's caps, inset by Radius from each
		// end. With Center.y 0.93, Height 1.7 and Radius 0.5, _point1.y is 0.93 + 0.85 - 0.5 =
		// 1.28 and _point2.y is 0.93 - 0.85 + 0.5 = 0.58, so the capsule spans y 0.08 to 1.78.
		this._point1 = this.Center + new Vector3(0f, (this.Height / 2f) + (-this.Radius), 0f);
		this._point2 = this.Center + new Vector3(0f, (-this.Height / 2f) + this.Radius, 0f);
	}

	private void OnDrawGizmos()
	{
		// In the editor, gizmos can be drawn before Start has cached the transform, so the
		// transform is fetched here when the cache is empty.
		if (this._transform == null)
		{
			this._transform = base.transform;
		}
		this.CalculateCapsulePoints();
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(this._transform.position + this._point1, this.Radius);
		Gizmos.DrawSphere(this.TargetPoint.position + this._point1, this.Radius);
		if (this.UseRaycast || this.UseSphereCast)
		{
			Gizmos.DrawSphere(this._transform.position + this._point2, this.Radius);
			Gizmos.DrawSphere(this.TargetPoint.position + this._point2, this.Radius);
		}
		if (this._isHitting)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(this._gizmoLoc + this._point1, this.Radius);
			if (this.UseRaycast || this.UseSphereCast)
			{
				Gizmos.DrawSphere(this._gizmoLoc + this._point2, this.Radius);
			}
		}
		Gizmos.color = (this._isHitting ? Color.red : Color.green);
		Gizmos.DrawLine(this._transform.position + this._point2, this.TargetPoint.position + this._point2);
	}

	private void Start()
	{
		this._transform = base.transform;
	}

	private void Update()
	{
		RaycastHit raycastHit;
		// The unnormalized offset is kept because its magnitude is the cast distance, so hits
		// beyond TargetPoint are ignored.
		Vector3 vector3 = this.TargetPoint.position - this._transform.position;
		if (!this.UseSphereCast)
		{
			if (this.UseRaycast)
			{
				// The ray starts from the lower point, _point2.
				if (!Physics.Raycast(this._transform.position + this._point2, vector3.normalized, out raycastHit, vector3.magnitude))
				{
					this._isHitting = false;
				}
				else
				{
					this._isHitting = true;
					// The stored location is the origin moved along the sweep by the hit distance,
					// not the contact point; OnDrawGizmos adds the point offsets back to draw the
					// shape where it stopped.
					this._gizmoLoc = this._transform.position + (raycastHit.distance * vector3.normalized);
				}
			}
			else if (!Physics.CapsuleCast(this._transform.position + this._point1, this._transform.position + this._point2, this.Radius, vector3.normalized, out raycastHit, vector3.magnitude))
			{
				this._isHitting = false;
			}
			else
			{
				this._isHitting = true;
				this._gizmoLoc = this._transform.position + (raycastHit.distance * vector3.normalized);
			}
		}
		else if (!Physics.SphereCast(this._transform.position + this._point2, this.Radius, vector3.normalized, out raycastHit, vector3.magnitude))
		{
			this._isHitting = false;
		}
		else
		{
			this._isHitting = true;
			this._gizmoLoc = this._transform.position + (raycastHit.distance * vector3.normalized);
		}
	}
}
