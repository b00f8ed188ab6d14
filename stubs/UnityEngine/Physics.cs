// Stands in for Unity's API (UnityEngine): colliders, rigidbodies, contacts and raycasts.
// Plain: bodies move by their velocity, colliders are world boxes, there is no gravity and no
// collision response; overlaps are reported as Unity reports collisions.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        /// <summary>The collider's box in world space, if it has one.</summary>
        internal abstract bool GetWorldBox(out Bounds box);

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class MeshCollider : Collider
    {
        Mesh mesh, baked;

        /// <summary>As in Unity, the shape is baked from the vertices when another mesh is assigned; the same mesh again keeps the old shape.</summary>
        public Mesh sharedMesh
        {
            get { return mesh; }
            set
            {
                if (value != null && value != mesh) { baked = value.Copy(); baked.RecalculateBounds(); }
                mesh = value;
            }
        }

        internal override bool GetWorldBox(out Bounds box)
        {
            box = mesh != null ? transform.WorldBox(baked.bounds) : new Bounds();
            return mesh != null;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override bool GetWorldBox(out Bounds box)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * System.Math.Max(System.Math.Abs(scale.x), System.Math.Max(System.Math.Abs(scale.y), System.Math.Abs(scale.z)));
            box = new Bounds(transform.position, Vector3.one * (2 * r));
            return true;
        }
    }

    public enum ForceMode { Force }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        /// <summary>With mass 1, a force changes the velocity by force × the step's time.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += force * Time.deltaTime; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<(Collider collider, Bounds box)> Boxes()
        {
            var boxes = new List<(Collider, Bounds)>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
                if (collider.GetWorldBox(out Bounds box)) boxes.Add((collider, box));
            return boxes;
        }

        /// <summary>
        /// The nearest collider box that the ray enters. Boxes that hold the ray's origin are skipped,
        /// as Unity does not hit a collider from inside.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var (collider, box) in Boxes())
            {
                if (box.Contains(ray.origin) || !box.IntersectRay(ray, out float distance) || distance > maxDistance) continue;
                maxDistance = distance;
                hitInfo = new RaycastHit { collider = collider, distance = distance };
                found = true;
            }
            return found;
        }

        /// <summary>
        /// One physics step: non-kinematic bodies move by their velocity, then every pair of
        /// overlapping boxes with a non-kinematic body on one side gets OnCollisionEnter (first step)
        /// or OnCollisionStay (later steps), with the contact at the centre of the overlap.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                if (!body.isKinematic) body.transform.position += body.velocity * Time.deltaTime;

            var boxes = Boxes();
            List<Rigidbody> bodies = boxes.ConvertAll(box => box.collider.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var (a, boxA) = boxes[i];
                    var (b, boxB) = boxes[j];
                    Rigidbody bodyA = bodies[i], bodyB = bodies[j];
                    bool moving = (bodyA != null && !bodyA.isKinematic) || (bodyB != null && !bodyB.isKinematic);
                    if (!moving || (bodyA != null && bodyA == bodyB) || !boxA.Intersects(boxB)) continue;
                    now.Add((a, b));
                    string message = touching.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter";
                    var contact = new ContactPoint { point = (Vector3.Max(boxA.min, boxB.min) + Vector3.Min(boxA.max, boxB.max)) / 2 };
                    Report(a, b, bodyA, message, contact);
                    Report(b, a, bodyB, message, contact);
                }
            touching = now;
        }

        static void Report(Collider self, Collider other, Rigidbody body, string message, ContactPoint contact)
        {
            var collision = new Collision { collider = other, contacts = new[] { contact } };
            self.gameObject.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
        }
    }
}
