// Stand-in for Unity's Rigidbody2D (UnityEngine): forces change its velocity, and each physics step moves its object by it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed class Rigidbody2D : Component
    {
        private static readonly List<Rigidbody2D> _bodies = new List<Rigidbody2D>();

        [SerializeField]
        private float _mass = 1f;
        private Vector2 _velocity;

        public Rigidbody2D()
        {
            _bodies.Add(this);
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            float scale = mode == ForceMode2D.Impulse ? 1f / _mass : Time.fixedDeltaTime / _mass;
            _velocity = _velocity + force * scale;
        }

        // One physics step: every body on an active object moves by its velocity.
        internal static void Simulate(float deltaTime)
        {
            foreach (Rigidbody2D body in _bodies.ToArray())
            {
                if (body._destroyed)
                {
                    _bodies.Remove(body);
                    continue;
                }
                if (body._gameObject != null && !body._gameObject._isAsset && body._gameObject.activeInHierarchy)
                {
                    // No gravity, drag or collision acts here, unlike Unity, where a dynamic body
                    // also falls by its gravity scale.
                    Vector3 position = body.transform.position;
                    body.transform.position = new Vector3(position.x + body._velocity.x * deltaTime, position.y + body._velocity.y * deltaTime, position.z);
                }
            }
        }
    }
}
