/*
 * Keeps the camera at a fixed offset from target and eases toward that pose each frame, while Sync
 * jumps straight to it. Step reads target, so target must be assigned before the first frame runs.
 */
using UnityEngine;

namespace Game.Cameras
{
    public class FollowCamera : CameraBase
    {
        public Vector3 RelativePos = new Vector3(0f, 1.97f, -9.24f);
        public Vector3 RelativeRot = new Vector3(1.0f, 0, 0);
        Quaternion relatrot;

        Vector3 targetpos;
        Quaternion targetrot;
        public override void Init(Transform player, Transform ball)
        {
            base.Init(player, ball);
            relatrot = Quaternion.Euler(RelativeRot);
        }

        protected override void Step()
        {
            targetpos = target.transform.position + RelativePos;
            // Rebuilt every frame from RelativeRot, so values changed after Init, as the replay
            // controller does before Sync, still take effect.
            targetrot = Quaternion.Euler(RelativeRot);

            _camera.transform.position = Vector3.Lerp(_camera.transform.position, targetpos, xspeed);
            _camera.transform.rotation = Quaternion.Lerp(_camera.transform.rotation, targetrot, yspeed);
        }

        public override void Sync()
        {
            Step();
            // Step has already computed the target pose and moved part of the way; these lines
            // place the camera exactly on it.
            _camera.transform.position = targetpos;
            _camera.transform.rotation = targetrot;
        }
    }
}
