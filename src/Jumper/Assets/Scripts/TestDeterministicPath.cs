/*
 * Test harness that hands a fixed list of points to a NetMovementDeterministicWaypointClient on
 * the same object and draws both that list and the client's smoothed result as gizmos. Setting
 * ResetPath again in the inspector resends the path.
 */
using UnityEngine;
using System.Linq;

public class TestDeterministicPath : MonoBehaviour {

	public Vector3[] Path;
	NetMovementDeterministicWaypointClient _waypoint;
	public bool ResetPath = true;

	// Use this for initialization
	void Start () {
		_waypoint = GetComponent<NetMovementDeterministicWaypointClient>();
	}
	
	// Update is called once per frame
	void Update () {
		// The flag makes the path go out once; the current time is passed along with it as the
		// path's start time.
		if (ResetPath) {
			_waypoint.SetNewPath(Path.ToList(), EAIIntentionUrgency.Urgent, Time.time);
			ResetPath = false;
		}
	}

	public void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		foreach (var element in Path)
		{
			Gizmos.DrawSphere(element, 0.2f);
		}

		// SmoothPath is drawn only once the client has built one, so before the first send only
		// the yellow input points appear.
		if (_waypoint != null && _waypoint.SmoothPath != null) {
			Gizmos.color = Color.red;
			foreach (var element in _waypoint.SmoothPath)
			{
				Gizmos.DrawSphere(element, 0.1f);
			}
		}
	}


}
