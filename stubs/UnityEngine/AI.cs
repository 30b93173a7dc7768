// Plain stand-in for the Unity engine's navigation (NavMesh, NavMeshAgent, NavMeshObstacle), written for
// this game's callers; it is not the engine. The walkable surface is the plane y = 0, open everywhere: every
// path is a straight line, complete.

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public struct NavMeshHit
	{
		public Vector3 position;
		public bool hit;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		// The nearest point of the plane y = 0, if it lies within maxDistance of sourcePosition.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			float dist = Mathf.Abs(sourcePosition.y);
			hit = default;
			if (dist > maxDistance) return false;
			hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z), hit = true };
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool isStopped;
		[field: System.NonSerialized] public Vector3 velocity { get; private set; }
		[field: System.NonSerialized] public Vector3 destination { get; private set; }
		[field: System.NonSerialized] public bool hasPath { get; private set; }
		public bool isOnNavMesh => isActiveAndEnabled;

		// Like the engine, refused (false, with an error) by an agent that is disabled or inactive.
		public bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
			destination = target;
			hasPath = true;
			return true;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			if (!isOnNavMesh) { path.status = NavMeshPathStatus.PathInvalid; return false; }
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		// Disabling takes the agent off the mesh: its path is dropped and it stands still.
		private void OnDisable()
		{
			hasPath = false;
			velocity = Vector3.zero;
		}

		// Each frame: straight toward the destination (kept at the agent's own height) at speed, stopping at
		// stoppingDistance, facing the way it goes.
		private void Update()
		{
			velocity = Vector3.zero;
			if (!hasPath || isStopped || Time.deltaTime <= 0f) return;
			Vector3 pos = transform.position;
			Vector3 to = new Vector3(destination.x, pos.y, destination.z) - pos;
			float dist = to.magnitude;
			float step = Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance);
			if (step <= 1e-6f) return;
			Vector3 dir = to / dist;
			transform.position = pos + dir * step;
			transform.rotation = Quaternion.LookRotation(dir);
			velocity = dir * (step / Time.deltaTime);
		}
	}

	public class NavMeshObstacle : Behaviour
	{
	}
}
