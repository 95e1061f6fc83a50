/*
 * Match camera that rebuilds a target pose from originPos and originRot each frame and eases
 * toward it. Step measures the player-to-ball offset, then runs up to four switchable passes in
 * fixed order: raise height with sideways spread, pitch down with depth spread, shift x and z by
 * weighted ball and player positions within clamps, then nudge the camera until the player's
 * viewport point lies inside CameraRect. Each pass edits targetpos or targetrot in place, so later
 * passes build on earlier ones. Sync resets to the origin pose and then snaps to the computed
 * target.
 */
using UnityEngine;
using GCore;

namespace Game.Cameras
{
    public class MCamera0 : CameraBase
    {
        /// <summary>
        /// Viewport-space region, in 0..1 coordinates, inside which adjust keeps the player; width
        /// and height are the allowed span past x and y.
        /// </summary>
        public Rect CameraRect;
        public Vector3 originPos,originR;

        /// <summary>
        /// Height added per unit of sideways offset beyond StartX, pitch degrees per unit of depth
        /// offset beyond StartZ, and MinRZ as the lowest pitch allowed.
        /// </summary>
        public float deltaX , StartX , deltaZ , StartZ , MinRZ;

        /// <summary>
        /// Weights of ball and player position, measured from the field centre, in the x/z shift,
        /// followed by its clamp bounds.
        /// </summary>
        public float Za, Zb, Xa, Xb;
        public float Zmax, Zmin, Xmax, Xmin;


        public bool enableAdjustCameraY = true;
        public bool enableAdjustCameraR = true;
        public bool enableAdjustXZ = true;
        public bool enableAdjust = true;
        Quaternion originRot;
        Vector3 screenPlayer;
        Vector3 diff;
        Vector3 targetpos;
        Quaternion targetrot;

        public override void Init(Transform player, Transform ball)
        {
            base.Init(player, ball);
            originRot = Quaternion.Euler(originR);
        }

        public override void Sync()
        {
            // Resetting to the origin pose first means adjustXZ and adjust, which read the live
            // camera's rotation, see originRot rather than whatever pose the camera had.
            _camera.transform.position = originPos;
            _camera.transform.rotation = originRot;

            Step();
            _camera.transform.position = targetpos;
            _camera.transform.rotation = targetrot;
        }

        protected override void Step()
        {
            // Only the absolute x and z of this difference are used, so which side the ball is on
            // does not matter.
            diff = player.position - ball.position;

            // Every frame starts over from the origin pose, so a disabled or inactive pass leaves
            // its axis at the origin value.
            targetpos = originPos;
            targetrot = originRot;

            if (enableAdjustCameraY) adjustCameraY();
            if (enableAdjustCameraR) adjustCameraR();
            if (enableAdjustXZ) adjustXZ();
            if (enableAdjust) adjust();

            _camera.transform.position = Vector3.Lerp(_camera.transform.position, targetpos, xspeed);
            _camera.transform.rotation = Quaternion.Lerp(_camera.transform.rotation, targetrot, yspeed);
        }

        void adjustCameraY()
        {
            // Example: StartX 5, deltaX 0.2 and |diff.x| 8 give y = originPos.y + 0.6; at |diff.x|
            // of 5 or less the origin height stays.
            var ld0 = Mathf.Abs(diff.x) - StartX;
            if (ld0 > 0)
            {
                var tv = originPos.y + ld0 * deltaX;

                var t2 = targetpos;
                t2.y = tv;
                targetpos = t2;
            }
        }

        void adjustCameraR()
        {
            var ld1 = Mathf.Abs(diff.z) - StartZ;
            
            if (ld1 > 0)
            {
                var tv = ld1 * deltaZ;
                // Adds pitch on top of originRot; e.g. StartZ 4, deltaZ 2 and |diff.z| 7 tilt 6
                // degrees further about the local x axis.
                targetrot = originRot * Quaternion.Euler(tv, 0, 0);

                // When the resulting pitch, read as eulerAngles.x in 0..360, is under MinRZ, pitch
                // is pinned to MinRZ and yaw and roll return to originR.
                if (targetrot.eulerAngles.x < MinRZ)
                {
                    targetrot = Quaternion.Euler(MinRZ, originR.y, originR.z);
                }
            }
        }

        void adjustXZ()
        {
            // Positions are measured from half the field size; e.g. FieldSize.y 46.2, ball z 30
            // and Za 0.5 move z by (30 - 23.1) * 0.5 = 3.45.
            float mz = MatchUtil.FieldSize.x * 0.5f;
            float mx = MatchUtil.FieldSize.y * 0.5f;
            
            float z= originPos.z + (ball.position.z - mx) * Za + (player.position.z - mx) * Zb;
            float x = originPos.x + (ball.position.x - mz) * Xa + (player.position.x - mz) * Xb;

            x = Mathf.Clamp(x, Xmin, Xmax);
            z = Mathf.Clamp(z, Zmin, Zmax);

            var t2 = targetpos;
            t2.x = x;
            t2.z = z;
            
            //如果摄像机与主角已经距离过近
            if(player.position.z > t2.z )
            {
                if(_camera.transform.forward.z < 0)
                {
                    t2.z = player.position.z + 0.1f;
                }
            }
            else if(player.position.z < t2.z )
            {
                if(_camera.transform.forward.z > 0)
                {
                    t2.z = player.position.z - 0.1f;
                }
            }

            targetpos = t2;
        }

        //调整主角在屏幕上的显示区域，基于视口坐标
        void _adjust()
        {
            _camera.transform.position = targetpos;

            screenPlayer = _camera.WorldToViewportPoint(player.position);

            //x
            Vector3 right0 = new Vector3(Mathf.Sign(_camera.transform.right.normalized.x), 0, 0);
            var ld0 = screenPlayer.x - CameraRect.x;
            //y
            Vector3 right1 = new Vector3(0, 0, Mathf.Sign(_camera.transform.forward.normalized.z));
            var ld1 = screenPlayer.y - CameraRect.y; 


            Vector3 tempPos = screenPlayer;
            bool adjust = false;

            if (ld0 < 0)
            {
                tempPos.x = CameraRect.x;
                adjust = true;
            }
            else if (ld0 > CameraRect.width)
            {
                tempPos.x = CameraRect.xMax;
                adjust = true;
            }


            if (ld1 < 0)
            {
                tempPos.y = CameraRect.y;
                adjust = true;
            }
            else if (ld1 > CameraRect.height)
            {
                tempPos.y = CameraRect.yMax;
                adjust = true;
            }


            if (!adjust) return;

            Ray ray = _camera.ViewportPointToRay(new Vector3(tempPos.x, tempPos.y, _camera.nearClipPlane));
            Plane ground = new Plane(new Vector3(0, 1, 0), new Vector3(0, 0, 0));
            float distance;

            if (ground.Raycast(ray, out distance))
            {
                Vector3 hitPos = ray.GetPoint(distance);
                targetpos -= (hitPos - player.position);
 
            }

        }

        void adjust()
        {
            // Moves the live camera to targetpos and probes with WorldToViewportPoint, then
            // restores the cached position so only targetpos carries the result into Step's lerp.
            var cache = _camera.transform.position;
            _camera.transform.position = targetpos;

            // Serves both as the tolerance past the rect edges and as the step gain; e.g. viewport
            // x 1.3, CameraRect.x 0.2 and width 0.6 give offset 1.1, beyond 0.75, so x moves by
            // 1.1 * 0.15 = 0.165 along right0.
            float adjuststep = 0.15f; 
            
            int ld1 = 0;

            // Capped at 400 probes; if the player never fits, targetpos takes the last probed
            // position.
            while (ld1++ < 400)
            {
                screenPlayer = _camera.WorldToViewportPoint(player.position);

                //检查X
                Vector3 right0 = new Vector3(Mathf.Sign(_camera.transform.right.normalized.x), 0, 0);
                var ld0 = screenPlayer.x - CameraRect.x;
                //检查Y
                Vector3 right1 = new Vector3(0, 0, Mathf.Sign(_camera.transform.forward.normalized.z));
                var ld2 = screenPlayer.y - CameraRect.y;

                var adjust = true;

                if (ld0 < -adjuststep || ld0 > CameraRect.width + adjuststep)
                {
                    Vector3 tp = _camera.transform.position;
                    tp.x += right0.x * ld0 *adjuststep;
                    
                    _camera.transform.position = tp;
                    adjust = false;
                }
                if (ld2 < -adjuststep || ld2 > CameraRect.height + adjuststep)
                {
                    Vector3 tp = _camera.transform.position;
                    // Vertical viewport error is corrected by moving along world z, signed by the
                    // camera's forward z.
                    tp.z += right1.z * ld2 *adjuststep;
                    _camera.transform.position = tp;
                    adjust = false;
                }

                // Both axes are within tolerance, so the camera stays where it is.
                if (adjust)
                {
                    break;
                }
            }

            targetpos = _camera.transform.position;
            _camera.transform.position = cache;
        }
    }
}
