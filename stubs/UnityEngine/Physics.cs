// Stand-in of the Unity engine: particles and physics. They keep what is set on them; nothing is emitted, moves or collides.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public float time { get; set; }

        public void Play(bool withChildren) { }
        public void Stop(bool withChildren) { }

        // Moves the system's time on by t (from 0 when restart).
        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
        }
    }

    public class Collider : Component { }

    public class Collider2D : Behaviour
    {
        // No shape is kept: a point at the object.
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D { }

    public sealed class Physics
    {
        // No 3D collider is ever hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public sealed class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
    }
}
