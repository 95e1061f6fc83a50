/*
 * Turns the camera toward the ball: Step blends 5% of the way from the previous rotation to a full
 * look-at each frame, and Sync points straight at the ball.
 */
using UnityEngine;

namespace Game.Cameras
{
    public class LookAtCamera : CameraBase
    {
        protected override void Step()
        {
            Quaternion pt = _camera.transform.rotation;
            _camera.transform.LookAt(ball);
            _camera.transform.rotation = Quaternion.Lerp(pt, _camera.transform.rotation, 0.05f);
        }

        public override void Sync()
        {
            _camera.transform.LookAt(ball);
        }
    }
}
