// Stand-ins for UnityEngine.Physics2D, RaycastHit2D, Collider2D, BoxCollider2D and PolygonCollider2D.
// There is no physics: a ray hits every enabled collider on an active object whose 2D bounds contain the ray's point.
// A collider's bounds are its object's sprite bounds (or 1 x 1 world unit without a sprite), scaled by the transform;
// a BoxCollider2D whose offset/size were set (prefab data) uses that box.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal Collider2D hitCollider;

        public Collider2D collider { get { return hitCollider; } }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>The collider's box in the object's local space.</summary>
        internal virtual void LocalBox(out Vector2 center, out Vector2 size)
        {
            SpriteRenderer sr = null;
            foreach (Component c in go.components)
                if (c is SpriteRenderer s && !s.destroyed) { sr = s; break; }
            if (sr != null && sr.sprite != null)
            {
                sr.sprite.LocalBounds(out center, out size);
                return;
            }
            center = new Vector2(0f, 0f);
            size = new Vector2(1f, 1f);
        }

        internal bool Contains(Vector2 point)
        {
            Vector2 center, size;
            LocalBox(out center, out size);
            Vector3 worldCenter = transform.TransformPoint(new Vector3(center.x, center.y, 0f));
            Vector3 scale = transform.lossyScale;
            float halfW = System.Math.Abs(size.x * scale.x) / 2f;
            float halfH = System.Math.Abs(size.y * scale.y) / 2f;
            return point.x >= worldCenter.x - halfW && point.x <= worldCenter.x + halfW
                && point.y >= worldCenter.y - halfH && point.y <= worldCenter.y + halfH;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private bool boxSet;
        private Vector2 boxOffset;
        private Vector2 boxSize = new Vector2(1f, 1f);

        /// <summary>The box's centre in the object's local space; set (with size) as a prefab sets it, else the sprite's box.</summary>
        public Vector2 offset { get { return boxOffset; } set { boxOffset = value; boxSet = true; } }

        public Vector2 size { get { return boxSize; } set { boxSize = value; boxSet = true; } }

        internal override void LocalBox(out Vector2 center, out Vector2 size)
        {
            if (!boxSet)
            {
                base.LocalBox(out center, out size);
                return;
            }
            center = boxOffset;
            size = boxSize;
        }
    }

    public sealed class PolygonCollider2D : Collider2D { }

    public sealed class Physics2D
    {
        /// <summary>The enabled colliders whose bounds contain the ray's point, nearest (lowest z) first.</summary>
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
        {
            Vector2 point = new Vector2(ray.origin.x, ray.origin.y);
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Object o in Engine.FindObjects(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (c.enabledFlag && c.Contains(point)) hits.Add(c);
            }
            return hits.OrderBy(c => c.transform.position.z)
                .Select(c => new RaycastHit2D { hitCollider = c })
                .ToArray();
        }
    }
}
