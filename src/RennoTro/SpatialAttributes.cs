/*
 * Stores an object's position, facing and velocity as Vector3 values, with helpers that read or
 * set the facing as an angle through GCore.MathUnity. CopyFrom and Clone copy all three fields.
 */
using UnityEngine;

namespace RennoTro {
    public class SpatialAttributes {

        #region PROTERY
        public Vector3 position { get; set; }
        public Vector3 facing { get; set; }
        public Vector3 velocity { get; set; }
        #endregion

        public void Set(Vector3 np, Vector3 nf, Vector3 nv) {
            position = np;
            facing = nf;
            velocity = nv;
        }

        public float GetFacingAngle() {
            return GCore.MathUnity.Vector2DToAngle(facing);
        }

        /// <summary>
        /// The angle passes through NormalizeAngleNegPIToPI before AngleToVector2D turns it into
        /// the facing vector.
        /// </summary>
        public void SetFacingByAngle(float angle) {
            facing = GCore.MathUnity.AngleToVector2D(GCore.MathUnity.NormalizeAngleNegPIToPI(angle));
        }

        public void CopyFrom(SpatialAttributes others) {
            position = others.position;
            facing = others.facing;
            velocity = others.velocity;
        }

        /// <summary>
        /// Vector3 is a struct, so the clone holds its own copies, and later changes to either
        /// object do not affect the other.
        /// </summary>
        public SpatialAttributes Clone() {
            SpatialAttributes na = new SpatialAttributes();
            na.CopyFrom(this);

            return na;
        }
    }
}
