using UnityEngine;

namespace RennoTro
{
    /// <summary>
    /// A finite rectangular wall, hit only from its front side (the side its normal points to).
    /// Width runs along the first axis of its direction's name and height along the second:
    /// for XY planes width is along x and height along y, for YZ planes width is along y and
    /// height along z.
    /// </summary>
    public class CollisionPlane
    {
        private readonly Vector3 _center;
        private readonly Vector3 _normal;
        private readonly Vector3 _widthAxis;
        private readonly Vector3 _heightAxis;
        private readonly float _halfWidth;
        private readonly float _halfHeight;
        private readonly float _attenuation;

        /// <summary>
        /// attenuation is the share of speed kept after a bounce, e.g. 0.3.
        /// </summary>
        public CollisionPlane(Vector3 center, ECollisionPlaneDir dir, float w, float h, float attenuation)
        {
            _center = center;
            _halfWidth = w * 0.5f;
            _halfHeight = h * 0.5f;
            _attenuation = attenuation;

            switch (dir)
            {
                case ECollisionPlaneDir.ECollisionPlaneDir_XY:
                case ECollisionPlaneDir.ECollisionPlaneDir_NXY:
                    _normal = new Vector3(0, 0, dir == ECollisionPlaneDir.ECollisionPlaneDir_XY ? 1 : -1);
                    _widthAxis = new Vector3(1, 0, 0);
                    _heightAxis = new Vector3(0, 1, 0);
                    break;
                default:
                    _normal = new Vector3(dir == ECollisionPlaneDir.ECollisionPlaneDir_YZ ? 1 : -1, 0, 0);
                    _widthAxis = new Vector3(0, 1, 0);
                    _heightAxis = new Vector3(0, 0, 1);
                    break;
            }
        }

        /// <summary>
        /// Tests the segment from -> to. It hits when from is in front of the plane (or on it),
        /// to is behind it, and the crossing point lies within the rectangle (edges included).
        /// On a hit hitPos is the crossing point; normal is always the plane's unit normal and
        /// friction its attenuation; without a hit hitPos is to.
        /// </summary>
        public void IsCollided(Vector3 from, Vector3 to, out Vector3 hitPos, out Vector3 normal, out float friction, out bool hit)
        {
            normal = _normal;
            friction = _attenuation;
            hitPos = to;
            hit = false;

            float dFrom = Vector3.Dot(from - _center, _normal);
            float dTo = Vector3.Dot(to - _center, _normal);
            if (dFrom < 0f || dTo >= 0f)
            {
                return;
            }

            Vector3 p = from + (to - from) * (dFrom / (dFrom - dTo));
            Vector3 local = p - _center;
            if (Mathf.Abs(Vector3.Dot(local, _widthAxis)) > _halfWidth
                || Mathf.Abs(Vector3.Dot(local, _heightAxis)) > _halfHeight)
            {
                return;
            }

            hitPos = p;
            hit = true;
        }
    }
}
