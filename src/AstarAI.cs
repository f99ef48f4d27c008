/*
 * Asks a Seeker for A* paths from the parent's position to TargetPosition at a limited rate, and
 * keeps the latest path that succeeds. It then moves a waypoint index forward as the parent gets
 * near each point, and TargetPoint exposes the current waypoint.
 */
using UnityEngine;
using Pathfinding;

public class AstarAI : MonoBehaviour {
	
	public Vector3 TargetPosition;
	
	private Vector3 lastTargetPoint;
	public Vector3 TargetPoint { get {return lastTargetPoint;} }

	private Seeker seeker;
	public float nextWaypointDistance = 0.1f;
	public float repathRate = 0.5f;
	private float lastRepath = -9999f;
	public  Path path;
	int currentWaypointIndex = 0;
	Transform tr;
	
	void Awake () {
		seeker = GetComponent<Seeker>();
		tr = transform.parent;
	}
	
	public void Reset()
	{
		lastRepath = -9999f;
		currentWaypointIndex =0;
		lastTargetPoint = Vector3.zero;
		TargetPosition = Vector3.zero;
	}
	public void Start () {
	}
	
	public void OnPathComplete (Path p) {
		// Claims the new path so it stays held; the old path is released when it is replaced, and
		// a failed path is released at once.
		p.Claim (this);
		if (!p.error) {
			if (path != null) { path.Release (this); }
			path = p;
			currentWaypointIndex = 0;
		} else {
			p.Release (this);
			Debug.Log ("Oh no, the target was not reachable: "+p.errorLog);
		}
	}
	
	public override string ToString() {
		return string.Format("[AstarAI: TargetPoint={0}, TargetPosition={1}, enabled={2}, currentWaypoint={3}, path={4}]", TargetPoint, TargetPosition, enabled, currentWaypointIndex, path != null ? path.DebugString(PathLog.Heavy) : "null");
	}
	
	public void Update () {
		if (Time.time - lastRepath > repathRate && seeker.IsDone()) {
			// Setting the stamp half a rate ahead spaces requests 1.5 × repathRate apart: with
			// 0.5, a request at 10 s allows the next one only after 10.75 s.
			lastRepath = Time.time+repathRate*0.5F;
			seeker.StartPath (tr.position, TargetPosition, OnPathComplete);		
		}
		
		if (path == null || path.vectorPath == null || path.vectorPath.Count == 0) return;
		
		Vector3 pos = tr.position;
	
		// A path with one point gets the current position put in front of it, so the index clamped
		// to 1 below points at the real target.
		if (path.vectorPath.Count == 1) 
			path.vectorPath.Insert (0, pos);
			
		if (currentWaypointIndex >= path.vectorPath.Count) { currentWaypointIndex = path.vectorPath.Count-1; }
		if (currentWaypointIndex <= 1) currentWaypointIndex = 1;
		
		lastTargetPoint = path.vectorPath[currentWaypointIndex];
		
		if ( (tr.position - path.vectorPath[currentWaypointIndex]).sqrMagnitude < nextWaypointDistance*nextWaypointDistance)
		{
			currentWaypointIndex++;
			return;
		}	

		// Skips more waypoints that are already within range, measured on the XZ plane only, and
		// stops at the last one.
		while (true) {
			if (currentWaypointIndex < path.vectorPath.Count-1) {
				float dist = XZSqrMagnitude (path.vectorPath[currentWaypointIndex], pos);
				if (dist < nextWaypointDistance*nextWaypointDistance) {
					currentWaypointIndex++;
				} else {
					break;
				}
			} else {
				break;
			}
		}				
	
	}
	
	protected float XZSqrMagnitude (Vector3 a, Vector3 b) {
		float dx = b.x-a.x;
		float dz = b.z-a.z;
		return dx*dx + dz*dz;
	}
	

	

}
