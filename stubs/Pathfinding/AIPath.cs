// Stand-in for the path-finding package's Pathfinding.AIPath: asks its Seeker for a path to destination every repathRate seconds and, when canMove, moves its transform along it at maxSpeed each frame.
using Pathfinding.Util;
using UnityEngine;

namespace Pathfinding
{
	/// <summary>
	/// Steps straight toward the steering target at full speed and keeps its rotation, unlike the
	/// package's AIPath, which also turns the agent toward its movement and slows near the end.
	/// </summary>
	[RequireComponent(typeof(Seeker))]
	public class AIPath : MonoBehaviour, IAstarAI
	{
		public float repathRate = 0.5f;
		public float maxSpeed = 1f;
		public bool canMove = true;
		public float pickNextWaypointDist = 2f;
		public float endReachedDistance = 0.2f;
		public IMovementPlane movementPlane = GraphTransform.identityTransform;

		protected PathInterpolator interpolator = new PathInterpolator();

		float lastRepath = float.NegativeInfinity;

		public Vector3 position
		{
			get { return transform.position; }
		}

		public Vector3 destination { get; set; } = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

		public bool isStopped { get; set; }

		public bool hasPath
		{
			get { return interpolator.valid; }
		}

		public Vector3 steeringTarget
		{
			get { return interpolator.valid ? interpolator.position : position; }
		}

		/// <summary>
		/// Along the path from the steering target to its end, plus the distance to the steering
		/// target in the movement plane; infinite without a path.
		/// </summary>
		public float remainingDistance
		{
			get
			{
				if (!interpolator.valid)
				{
					return float.PositiveInfinity;
				}
				return interpolator.remainingDistance + (movementPlane.ToPlane(interpolator.position) - movementPlane.ToPlane(position)).magnitude;
			}
		}

		public bool reachedEndOfPath
		{
			get { return interpolator.valid && remainingDistance <= endReachedDistance; }
		}

		protected virtual bool shouldRecalculatePath
		{
			get { return Time.time - lastRepath >= repathRate && !float.IsPositiveInfinity(destination.x); }
		}

		void SearchPath()
		{
			if (float.IsPositiveInfinity(destination.x))
			{
				return;
			}
			lastRepath = Time.time;
			GetComponent<Seeker>().StartPath(position, destination, OnPathComplete);
		}

		void OnPathComplete(Path path)
		{
			interpolator.SetPath(path.vectorPath);
			interpolator.MoveToCircleIntersection2D(position, pickNextWaypointDist, movementPlane);
		}

		public virtual void Teleport(Vector3 newPosition, bool clearPath = true)
		{
			transform.position = newPosition;
			if (clearPath)
			{
				interpolator.SetPath(null);
				SearchPath();
			}
		}

		/// <summary>
		/// Sets the transform directly; the package's version also applies gravity and moves
		/// through an attached CharacterController or Rigidbody.
		/// </summary>
		public void FinalizeMovement(Vector3 nextPosition, Quaternion nextRotation)
		{
			transform.position = nextPosition;
			transform.rotation = nextRotation;
		}

		protected virtual void Update()
		{
			if (shouldRecalculatePath)
			{
				SearchPath();
			}
			if (!canMove || isStopped || !interpolator.valid)
			{
				return;
			}
			interpolator.MoveToCircleIntersection2D(position, pickNextWaypointDist, movementPlane);
			Vector3 delta = steeringTarget - position;
			float step = maxSpeed * Time.deltaTime;
			float distance = delta.magnitude;
			FinalizeMovement(distance <= step ? steeringTarget : position + delta * (step / distance), transform.rotation);
		}

		protected virtual void OnDrawGizmos()
		{
		}
	}
}
