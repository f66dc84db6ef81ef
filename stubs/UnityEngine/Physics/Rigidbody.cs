// Stand-in for UnityEngine.Rigidbody and RigidbodyConstraints (Unity engine API): written from the game's calls.
// Plain: a body that is not kinematic moves by its velocity each fixed step.
// No gravity (nothing would stop a fall: there is no collision response) and no collision response.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public Rigidbody() { PhysicsWorld.Bodies.Add(this); }

        public Vector3 velocity { get; set; }
        /// <summary>Radians per second (kept: nothing in the game spins a body by it).</summary>
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            if (velocity.sqrMagnitude > 0f) transform.position += velocity * dt;
        }
    }
}
