/*
 * Sets the agent's repath rate each time it checks whether to recalculate, based on how far it is
 * from its destination, and on teleport moves its progress along the path to the new spot. The
 * distance bounds are kept squared so they can be compared with a squared magnitude without taking
 * a square root.
 */
using Pathfinding;
using UnityEngine;

public class ZS_AIPath : AIPath
{
    const float maxRepathDistance = 50;
    const float minRepathDistance = 5;
    const float maxRepathRate = 5;
    const float minRepathRate = 0.1f;

    const float maxRepathDistanceSq = maxRepathDistance * maxRepathDistance;
    const float minRepathDistanceSq = minRepathDistance * minRepathDistance;
    protected override bool shouldRecalculatePath
    {
        get
        {
            var distVec = this.destination - this.position;
            float distPerc = UnityUtilities.CalculatePercentage(distVec.sqrMagnitude, minRepathDistanceSq, maxRepathDistanceSq, true);
            // The rate lies between 0.1 and 5 and is set before the base check runs, so that check
            // uses the rate for the current distance.
            repathRate = UnityUtilities.ApplyPercentage(distPerc, minRepathRate, maxRepathRate);
            return base.shouldRecalculatePath;
        }
    }

    public override void Teleport(Vector3 newPosition, bool clearPath = true)
    {
        base.Teleport(newPosition, clearPath);
        // Moves the path interpolator to where the path crosses a circle of radius
        // pickNextWaypointDist around the new position, so steering continues from there and not
        // from the old spot.
        interpolator.MoveToCircleIntersection2D(newPosition, pickNextWaypointDist, movementPlane);
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        Gizmos.color = new Color(1f, 0, 0);
        // Both ends are raised one unit so the red line shows above the ground.
        Gizmos.DrawLine(this.position + Vector3.up, this.steeringTarget + Vector3.up);
    }

}
