// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints: a body that the physics step
// (Physics.cs) moves by its velocity, gravity and forces, stopping at solid colliders (no bounce, no friction).
using System.Collections.Generic;

namespace UnityEngine {
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [System.Flags]
    public enum RigidbodyConstraints {
        FreezeRotation = 112, FreezeAll = 126
    }

    public sealed class Rigidbody : Component {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        public Rigidbody() { all.Add(this); }

        /// <summary>
        /// Unity lets angularDrag be set per body. Here it is fixed at this value and cannot be
        /// changed.
        /// </summary>
        const float angularDrag = 0.05f; // Unity's default angular drag

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; } // radians per second
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        // The body's pose is its transform's.
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // Forces and moves gathered until the next physics step.
        Vector3 force, acceleration, impulse, velocityChange;
        Vector3? movePosition; Quaternion? moveRotation;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            switch (mode) {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: impulse += force; break;
                case ForceMode.VelocityChange: velocityChange += force; break;
            }
        }
        public void MovePosition(Vector3 position) { movePosition = position; }
        public void MoveRotation(Quaternion rot) { moveRotation = rot; }

        // One physics step: MovePosition/MoveRotation take the body there; a non-kinematic body then gains gravity and
        // the gathered forces, loses drag, turns by its angular velocity and travels by its velocity (Physics.Move).
        internal void Simulate(float dt) {
            if (movePosition.HasValue) transform.position = movePosition.Value;
            if (moveRotation.HasValue) transform.rotation = moveRotation.Value;
            movePosition = null; moveRotation = null;
            Vector3 v = velocity, f = force, a = acceleration, i = impulse, dv = velocityChange;
            force = acceleration = impulse = velocityChange = Vector3.zero;
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            if (useGravity) v += Physics.gravity * dt;
            v += (f / m + a) * dt + i / m + dv;
            v *= Mathf.Clamp01(1f - drag * dt);
            for (int axis = 0; axis < 3; axis++) if (((int)constraints & (2 << axis)) != 0) v[axis] = 0f;
            Vector3 w = angularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
            for (int axis = 0; axis < 3; axis++) if (((int)constraints & (16 << axis)) != 0) w[axis] = 0f;
            angularVelocity = w;
            if (w != Vector3.zero) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
            velocity = Physics.Move(this, v, dt);
        }
    }
}
