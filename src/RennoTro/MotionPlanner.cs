using GCore;
using TsiU;
using UnityEngine;

namespace RennoTro
{
    /// <summary>
    /// Builds motion plans for entities.
    /// </summary>
    public class MotionPlanner : TSingleton<MotionPlanner>
    {
        /// <summary>
        /// A one-segment plan from where the owner is now (its position, facing and velocity)
        /// to pos/facing/vel, starting at start. Its duration is 0, so it shows the end state
        /// until GetMotion(0).SetDuration is called.
        /// </summary>
        public MotionPlan GetLocomotionPlan(TimeAbs start, IEntity owner, MotionTypeConst.MotionType type, Vector3 pos, Vector3 facing, Vector3 vel)
        {
            MotionSegment motion = new MotionSegment(type);
            motion.SetStartSpatialAttribute(owner.GetPosition(), owner.GetFacing(), owner.GetVelocity());
            motion.SetEndSpatialAttribute(pos, facing, vel);
            return new MotionPlan(start, motion);
        }
    }
}
