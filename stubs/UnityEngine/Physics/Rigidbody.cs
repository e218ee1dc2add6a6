// Stand-in for the engine's UnityEngine.Rigidbody: forces change the kept velocity by the engine's rules for each force mode; after each fixed step a body that is not kinematic moves by its velocity, a body with gravity falling until it lies on the level's floor at height 0, and a body on wheel colliders is driven by its wheels.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();

        public Rigidbody() { s_All.Add(this); }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

        // Only the linear part is kept; the turn the offset from the centre would give is not worked out.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

        internal static void Step()
        {
            s_All.RemoveAll(body => body.m_Destroyed);
            foreach (Rigidbody body in s_All.Where(body => !body.isKinematic && body.gameObject.activeInHierarchy).ToList())
            {
                WheelCollider[] wheels = body.GetComponentsInChildren<WheelCollider>();
                if (wheels.Length > 0) body.Drive(wheels, Time.fixedDeltaTime);
                else if (body.useGravity) body.velocity += Physics.gravity * Time.fixedDeltaTime;
                body.transform.position += body.velocity * Time.fixedDeltaTime;
                // The level's floor, at height 0, stops a falling body: it lies where it lands.
                if (body.useGravity && wheels.Length == 0 && body.transform.position.y < 0f)
                {
                    body.transform.position = new Vector3(body.transform.position.x, 0f, body.transform.position.z);
                    body.velocity = Vector3.zero;
                }
            }
        }

        // The wheels roll along the body's forward: their motor torques speed it up, their brake torques slow it to a stop
        // (force = torque / wheel radius), and the steered wheels turn it by speed * tan(steer angle) / wheel base a second,
        // the wheel base being the wheels' spread along the body.
        void Drive(WheelCollider[] wheels, float deltaTime)
        {
            float speed = Vector3.Dot(velocity, transform.forward), push = 0f, brake = 0f, steer = 0f;
            float front = float.MinValue, rear = float.MaxValue;
            int steered = 0;
            foreach (WheelCollider wheel in wheels)
            {
                push += wheel.motorTorque / wheel.radius;
                brake += wheel.brakeTorque / wheel.radius;
                if (wheel.steerAngle != 0f) { steer += wheel.steerAngle; steered++; }
                float z = transform.InverseTransformPoint(wheel.transform.position).z;
                front = Mathf.Max(front, z);
                rear = Mathf.Min(rear, z);
            }
            speed += push / mass * deltaTime;
            float slow = brake / mass * deltaTime;
            speed = speed > 0f ? Mathf.Max(0f, speed - slow) : Mathf.Min(0f, speed + slow);
            if (steered > 0 && front > rear)
            {
                float turn = speed * deltaTime * (float)System.Math.Tan(steer / steered * Mathf.Deg2Rad) / (front - rear);
                transform.rotation = Quaternion.AngleAxis(turn * Mathf.Rad2Deg, Vector3.up) * transform.rotation;
            }
            velocity = transform.forward * speed;
        }
    }
}
