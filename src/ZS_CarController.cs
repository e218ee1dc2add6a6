/*
 * Turns drive, brake and steer inputs into WheelCollider motor torque, brake torque and steer
 * angle each frame, and moves each wheel mesh to its collider's pose. Callers set targets through
 * the three UpdateCar methods. Each CarComponent eases its current value toward its target in
 * Update, then scales it into an output. Motor torque is also scaled by a curve sampled at speed
 * relative to maxSpeed, so the curve's shape decides how torque changes as the car nears that
 * speed. The Rigidbody is looked up in Awake, so Speed needs Awake to have run.
 */
using System;
using UnityEngine;

public class ZS_CarController : ZS_MonoBehaviour
{
    #region Serializables
    [SerializeField]
    private Wheel[] wheels;
    [SerializeField]
    private AnimationCurve torqueCurve;
    [SerializeField]
    private Transform breakLights;
    #endregion
    #region Variables
    private Rigidbody carBody;
    #endregion

    protected void Awake()
    {
        // Caches the Rigidbody that Speed reads.
        GetComponent(out carBody);
    }

    public void UpdateCarDrive(float v, bool forced)
    {
        // forced skips the easing, because CarComponent.SetValue then copies the clamped target
        // straight into the current value.
        accelerating.SetValue(v, forced);
    }

    public void UpdateCarBreaking(float v, bool forced)
    {
        breaking.SetValue(v, forced);
    }

    public void UpdateCarSteering(float v, bool forced)
    {
        steering.SetValue(v, forced);
    }

    public float Speed
    {
        get
        {
            return carBody.velocity.magnitude;
        }
    }

    protected void Update()
    {
        // Each component steps toward its target once per frame before its value is read. How much
        // of a new target shows this frame depends on lerpValue.
        accelerating.Update();
        this.breaking.Update();
        steering.Update();

        float drive = accelerating.GetValue();
        float breaking = this.breaking.GetValue();
        float steer = steering.GetValue();

        // The lights stay on for any nonzero eased brake output, not only for full braking.
        if(breakLights)
            breakLights.gameObject.SetActive(breaking != 0);

        // Example: at 5 m/s with maxSpeed 10 the curve is sampled at 0.5. Above maxSpeed the
        // sample stays at 1.
        float speed = Mathf.Clamp(Speed / maxSpeed, 0f, 1f);
        float torque = Mathf.Clamp(torqueCurve.Evaluate(speed), 0f, 1f);

        foreach (Wheel wheel in wheels)
        {
            // Each wheel takes its own share of each output. Motor torque is drive times this
            // wheel's drive fraction times the curve factor, so a wheel with drive 0 never gets
            // motor torque.
            wheel.wheel.motorTorque = drive * wheel.drive * torque;
            wheel.wheel.brakeTorque = breaking * wheel.breaking;
            wheel.wheel.steerAngle = steer * wheel.steer;
        }

        // A second pass copies each collider's world pose onto its mesh, so the visual wheel
        // matches the physics wheel.
        foreach (Wheel wheel in wheels)
        {
            Vector3 position;
            Quaternion rotation;

            wheel.wheel.GetWorldPose(out position, out rotation);

            Transform tr = wheel.renderer.transform;
            tr.position = position;
            tr.rotation = rotation;
        }
    }

    #region Serializables
    [SerializeField]
    private CarComponent accelerating = new CarComponent(0f);
    [SerializeField]
    private CarComponent breaking = new CarComponent(1f);
    [SerializeField]
    private CarComponent steering = new CarComponent(0f);
    [SerializeField]
    private float maxSpeed = 10f;
    #endregion

    /// <summary>
    /// One input channel. SetValue clamps the request to driveMinValue..driveMaxValue into
    /// targetValue, Update eases currentValue toward it, and GetValue maps currentValue to an
    /// output using minValue and maxValue.
    /// </summary>
    [Serializable]
    private struct CarComponent
    {
        #region Serializables
        [SerializeField]
        private bool symmetrical;
        [SerializeField]
        [ConditionalEnable("symmetrical", false)]
        private float minValue;
        [SerializeField]
        private float maxValue;
        [SerializeField]
        private float driveMinValue;
        [SerializeField]
        private float driveMaxValue;
        [SerializeField]
        private float lerpValue;
        [ReadOnly]
        private float targetValue;
        [ReadOnly]
        private float currentValue;
        #endregion

        /// <summary>
        /// Defaults to symmetrical, with lerpValue 1 so Update reaches the target in one step. All
        /// ranges are 0 until set in the inspector.
        /// </summary>
        public CarComponent(float startingValue)
        {
            symmetrical = true;
            minValue = 0f;
            maxValue = 0f;
            driveMinValue = 0f;
            driveMaxValue = 0f;
            lerpValue = 1f;
            targetValue = startingValue;
            currentValue = startingValue;
        }

        public void SetValue(float v, bool forced)
        {
            targetValue = Mathf.Clamp(v, driveMinValue, driveMaxValue);
            if(forced)
                currentValue = targetValue;
        }

        public void Update()
        {
            // lerpValue is a per-frame fraction, not scaled by time. With 0.5, current 0 and
            // target 1, the value reads 0.5, then 0.75, then 0.875.
            currentValue = Mathf.Lerp(currentValue, targetValue, lerpValue);
        }

        public float GetValue()
        {
            // One scale serves both signs: current -0.5 with maxValue 30 gives -15.
            if(symmetrical)
                return currentValue * maxValue;
            else
            {
                // Each sign gets its own scale. Current -0.5 with minValue -40 gives -20, and
                // current 0.5 with maxValue 30 gives 15.
                if (minValue < 0f && maxValue > 0f)
                {
                    if (currentValue < 0f)
                        return (-currentValue) * minValue;
                    else
                        return currentValue * maxValue;
                }
                else
                {
                    Debug.LogWarning("Untested");
                    return UnityUtilities.ApplyPercentage(UnityUtilities.CalculatePercentage(currentValue, driveMinValue, driveMaxValue, false), minValue, maxValue);
                }
            }
        }
    }

    /// <summary>
    /// Per-wheel weights. steer in -1..1 scales and can reverse the steering output, and drive and
    /// breaking in 0..1 set this wheel's share of torque. renderer is the mesh posed from wheel.
    /// </summary>
    [Serializable]
    private struct Wheel
    {
        [Range(-1f, 1f)]
        public float steer;
        [Range(0f, 1f)]
        public float drive;
        [Range(0f, 1f)]
        public float breaking;
        public WheelCollider wheel;
        public MeshRenderer renderer;
    }
}
