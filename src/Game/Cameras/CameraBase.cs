/*
 * Base camera behaviour: Unity's per-frame Update runs the overridable Step, Sync is the hook for
 * jumping straight to a pose, and Init stores the followed transforms and caches the Camera that
 * subclasses move.
 */
using UnityEngine;

namespace Game.Cameras
{
    public class CameraBase : MonoBehaviour
    {

        protected Camera _camera;
        public Transform player, ball, target;
        /// <summary>
        /// Per-frame Lerp fractions for position and rotation; 0.1 closes a tenth of the remaining
        /// gap each frame.
        /// </summary>
        public float xspeed = 0.1f, yspeed = 0.1f;

        public Camera Cam
        {
            get
            {
                if (_camera == null)
                {
                    _camera = GetComponent<Camera>();
                }
                return _camera;
            }
        }

        public virtual void Init(Transform player, Transform ball)
        {
            this.player = player;
            this.ball   = ball;
            _camera     = GetComponent<Camera>();
        }

        // Update is called once per frame
        private void Update ()
        {
            Step();
        }

        protected virtual void Step()
        {
            
        }

        public virtual void Sync()
        {
        }
    }
}
