// Stand-in for the path-finding package's Pathfinding.IAstarAI: the movement-script interface that AIPath implements.
using UnityEngine;

namespace Pathfinding
{
	public interface IAstarAI
	{
		Vector3 destination { get; set; }
		bool hasPath { get; }
		bool isStopped { get; set; }
		bool reachedEndOfPath { get; }
		float remainingDistance { get; }
		Vector3 steeringTarget { get; }
		void Teleport(Vector3 newPosition, bool clearPath = true);
		void FinalizeMovement(Vector3 nextPosition, Quaternion nextRotation);
	}
}
