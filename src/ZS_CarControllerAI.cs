/*
 * Steers a ZS_CarController toward a target point on the horizontal plane. SetTarget stores the
 * point. Each frame, Update computes the signed yaw angle to it and drives at full input with no
 * brake until within breakingDistance, then cuts drive and brakes fully. Steering is scaled so
 * that an angle equal to maxSteerAngle becomes input 1. A forced SetTarget makes only the next
 * Update's inputs skip the car's easing.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_CarController))]
public class ZS_CarControllerAI : ZS_MonoBehaviour
{
    #region Serializables
    [SerializeField]
    private float maxSteerAngle = 20f;
    #endregion
    #region Variables
    private ZS_CarController car;
    #endregion

    #region Serializables
    [SerializeField]
    private float breakingDistance;
    #endregion
    #region Variables
    private bool targetSet;
    private Vector3 target;
    /// <summary>
    /// Consumed by the next Update and then cleared.
    /// </summary>
    private bool forcedMove;
    #endregion

    protected void Awake()
    {
        GetComponent(out car);
    }

    protected void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
        Gizmos.DrawSphere(transform.position, breakingDistance);

        if(targetSet)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, target);
        }
    }

    protected void Update()
    {
        Transform transf = transform;
        Vector3 current = transf.forward;
        Vector3 direction = target - transf.position;
        // Height is ignored, so a raised or lowered target doesn't tilt the direction.
        direction.y = 0f;
        direction = direction.normalized;
        // Unsigned angle 0 to 180 degrees; the cross product's y sign picks left or right. The dot is
        // clamped: rounding can take it past 1 when aimed straight at the target.
        float steerToAngle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(direction, current), -1f, 1f)) * Mathf.Rad2Deg;
        float forwardness = Vector3.Cross(current, direction).y;
        // A positive cross-product y means the target lies to the right. Mathf.Sign returns 1 for
        // 0, so a target dead ahead or directly behind gets a positive angle.
        steerToAngle *= Mathf.Sign(forwardness);

        // The same horizontal distance test as IsTargetReached.
        bool notAtTarget = !IsTargetReached();

        car.UpdateCarDrive(notAtTarget ? 1 : 0, forcedMove);
        car.UpdateCarBreaking(notAtTarget ? 0 : 1, forcedMove);
        if (notAtTarget)
            car.UpdateCarSteering(steerToAngle / maxSteerAngle, forcedMove);
        forcedMove = false;
    }

    public void SetTarget(Vector3 targetPoint, bool forced = false)
    {
        targetSet = true;
        target = targetPoint;
        forcedMove = forced;
    }

    public bool IsTargetReached()
    {
        Vector3 d = target - transform.position;
        d.y = 0f;
        return d.magnitude <= breakingDistance;
    }

    public bool IsTargetReachedAndStopped()
    {
        // A speed under 0.1 counts as stopped.
        return IsTargetReached() && car.Speed < .1f;
    }
}
