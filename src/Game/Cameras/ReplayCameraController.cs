/*
 * Chooses which replay camera is shown from where the ball is. The constructor scales the field
 * rectangles to the current field size, puts a FollowCamera on the fourth child and LookAtCameras
 * on the rest, and Init hands them the player and ball. Update maps the ball's x/z to the first
 * rect containing it and, outside the DelayProtector hold, deactivates the old camera, sets the
 * follow offset for the attacking side, activates and syncs the new camera, then resets the
 * protector.
 */
using System;

using UnityEngine;

namespace Game.Cameras
{
    public class ReplayCameraController
    {
        /// <summary>
        /// Reference layout in field units; the constructor builds FieldRects from the same numbers
        /// scaled against this 33.2 by 46.2 size.
        /// </summary>
        public readonly Vector2 DefaultFieldSize = new Vector2(33.2f, 46.2f);
        public Rect[] DefaultFieldRects = new Rect[] {
            new Rect(7.2f, -2, 19.2f, 10),
            new Rect(26.2f, 0, 7, 23.1f),
            new Rect(0   , 0, 7, 23.1f),
            new Rect(7.2f, +8, 19.2f, 30.2f),
            new Rect(26.2f, 23.1f, 7, 23.1f),
            new Rect(0, 23.1f, 7, 23.1f),
            new Rect(7.2f, 38.2f, 19.2f, 10)
        };

        public Rect[] FieldRects;
        /// <summary>
        /// Compared with 0 and 1 together with IsHome to pick the end the follow camera views from.
        /// </summary>
        public int AtkDirection;

        Transform player, ball, replayCameraRoot;
        CameraBase[] allcamera;
        CameraBase currentCamera;

        public Vector3 GoalPos = new Vector3(0, 6.7f, -12.83f);
        public Vector3 GoalRot = new Vector3(20.69f,0,0);

        DelayProtector protecter;

        /// <summary>
        /// One-based: index 3 holds the FollowCamera and is also the area returned when no rect
        /// contains the ball.
        /// </summary>
        int MIDDLECAMERA = 4;

        public ReplayCameraController(Transform ReplayCameraRoot)
        {
            replayCameraRoot = ReplayCameraRoot;

            // Example: a field 16.6 wide gives k1 0.5, so the first rect starts at x 3.6 and is
            // 9.6 wide.
            float k1 = MatchUtil.FieldSize.x / 33.2f;
            float k2 = MatchUtil.FieldSize.y / 46.2f;

            FieldRects = new Rect[] {
            new Rect(7.2f * k1, -2 * k2, 19.2f * k1, 10 * k2),
            new Rect(26.2f * k1, 0 * k2, 7 * k1, 23.1f * k2),
            new Rect(0*k1, 0*k2, 7* k1, 23.1f* k2),
            new Rect(7.2f*k1, 8*k2, 19.2f* k1, 30.2f* k2),
            new Rect(26.2f *k1, 23.1f * k2, 7 *k1, 23.1f * k2),
            new Rect(0, 23.1f * k2, 7 * k1, 23.1f * k2),
            new Rect(7.2f * k1, 38.2f * k2, 19.2f*k1, 10*k2) };


             // The array length comes from childCount, and each child must be named _Camera_1 up
             // to _Camera_N; a missing name leaves Find null and the lookup fails.
             allcamera = new CameraBase[ReplayCameraRoot.childCount];
            for (int i = 0; i < ReplayCameraRoot.childCount; i++)
            {
                var obj = ReplayCameraRoot.Find("_Camera_" + (i + 1)).gameObject;

                CameraBase cb;

                if (i == MIDDLECAMERA - 1)
                {   
                    cb = obj.AddComponent<FollowCamera>();
                }
                else
                {   
                    cb = obj.AddComponent<LookAtCamera>();
                }

                // Replaces the 0.1 default; only the FollowCamera's Step reads these, while
                // LookAtCamera uses its own fixed 0.05.
                cb.xspeed = 0.01f;
                cb.yspeed = 0.01f;

                allcamera[i] = cb;

                

                
            }

            protecter = new DelayProtector(2);
        }

        public void Init(Transform player,Transform ball)
        {
            this.player = player;
            this.ball = ball;

            foreach (var c in allcamera){
                c.Init(player, ball);
                // target drives the FollowCamera's offset; LookAtCamera reads ball directly.
                c.target = ball;
                
            }
            
            // All cameras start inactive with currentCamera null, so the first switch in Update
            // activates one.
            DisableAll();
        }

        public void Reset(){
            protecter.Start();
	    }

        //不是在cutscene的过程调用
        public void Update()
        {
            protecter.Update();

            var area = CurrentArea;
            if (area == -1) return;

            if (protecter.InProtect) return;


            // Same area as before: nothing to switch.
            if (currentCamera == allcamera[area]) return;

            if (currentCamera != null)
            {
                currentCamera.gameObject.SetActive(false);
            }

            currentCamera = allcamera[area];

            // When the side matches, GoalPos and GoalRot are used as they are; otherwise z is
            // negated and yaw turned 180 degrees, e.g. z -12.83 becomes 12.83, so the camera views
            // from the opposite end.
            if (area == MIDDLECAMERA - 1)
            {
                var fc = currentCamera as FollowCamera;

                if ((AtkDirection == 0 && Singleton<MatchData>.Instance.IsHome) 
                    || (AtkDirection == 1 && !Singleton<MatchData>.Instance.IsHome)
                    )
                {
                    fc.RelativePos = GoalPos;
                    fc.RelativeRot = GoalRot;
                }
                else
                {
                    fc.RelativePos = new Vector3(GoalPos.x,GoalPos.y,-GoalPos.z);
                    fc.RelativeRot = new Vector3(GoalRot.x,GoalRot.y+180,GoalRot.z);
                }
            }

            currentCamera.gameObject.SetActive(true);
            // Synced after activation so the new camera starts at its pose instead of easing in
            // from where it was left.
            currentCamera.Sync();

            protecter.Reset();
        }

        public void DisableAll()
        {
            currentCamera = null;
            foreach (var c in allcamera)
            {
                c.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// World x and z are tested as rect x and y in array order, so where rects overlap the
        /// lower index wins.
        /// </summary>
        public int CurrentArea
        {
            get
            {
                var bp = ball.position;
                Vector2 vec = new Vector2(bp.x, bp.z);
                //因为现在场景都是原点对齐的，所以先不做专门转换
                for (int i = 0; i < FieldRects.Length; i++)
                {
                    var rect = FieldRects[i];

                    if (rect.Contains(vec))
                    {
                        return i;
                    }
                }
                return MIDDLECAMERA - 1;
            }
        }
    }

}
