/*
 * Records the ball and up to 12 players into a rolling buffer of at most 2000 frames, one frame
 * per AddInfo call while Recording. It can then replay the latest stretch in slow motion. Replay
 * picks a start frame and freezes the animators. Each Update advances the replay clock at
 * playSpeed, interpolates transforms between the two recorded frames around that time and steps
 * the animators by hand. Skip restores the animator speed and fires the end callback. Frames are
 * reused through FrameDataPool, and the status cycles Recording, Playing, Recording, with Pause
 * stopping the recording.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /*历史数据帧*/
    public class PlayerData
    {
        public Vector3 pos;
        public Quaternion rot;
        /// <summary>
        /// Base-layer state hash and normalized time. The value NONE (0) marks a player that was
        /// inactive when the frame was recorded.
        /// </summary>
        public int anim0;
        public int anim1;
        public float anim0Time;
        public float anim1Time;
        public float upperWeight;

        /// <summary>
        /// Copies of the animator float parameters, restored by interpolation during replay.
        /// </summary>
        public float speed;
        public float forwardspeed;
        public float rightspeed;
    }
    public class FrameData
    {
        public Vector3 pos;
        public Quaternion rot;
        public float time;

        public PlayerData[] players;

        public bool goal;
        public FrameData()
        {
            // A fixed set of 12 slots, one per recorded transform index, so recordPlayers must not
            // hold more than 12 entries.
            players = new PlayerData[12];
            for (int i = 0; i < 12; ++i)
            {
                players[i] = new PlayerData();
            }
        }
    }
    class FrameDataPool
    {
        Queue<FrameData> recyleList = new Queue<FrameData>();
        public FrameDataPool() { }

        /// <summary>
        /// Returns a recycled frame if one exists, with its old values still in place, so callers
        /// must overwrite every field they read.
        /// </summary>
        public FrameData NewItem()
        {
            if (recyleList.Count > 0)
            {
                return recyleList.Dequeue();
            }

            return new FrameData();
        }

        public void RecycleItem(FrameData frame)
        {
            recyleList.Enqueue(frame);
        }

        /// <summary>
        /// Moves every frame into the pool and empties the list, so the list no longer references
        /// any of them.
        /// </summary>
        public void Recycle(List<FrameData> frames)
        {
            for (int i = 0; i < frames.Count; ++i)
            {
                FrameData data = frames[i];
                recyleList.Enqueue(data);
            }

            frames.Clear();
        }
    }

    public class MatchReplayer : Singleton<MatchReplayer>
    {
        private FrameDataPool pool = new FrameDataPool();
        private const float MAX_REPLAYT_IME = 6f;
        /// <summary>
        /// Value stored in anim0 and anim1 when no animator state was read.
        /// </summary>
        private const int NONE = 0;

        private const int MAXLIST = 2000;
        private List<FrameData> frameDataList = new List<FrameData>(MAXLIST);
        private List<FrameData> goalList = new List<FrameData>();

        /// <summary>
        /// Replay clock rate: at 0.5, one real second advances 0.5 s of recorded game time.
        /// </summary>
        public float playSpeed = 0.5f;
        /// <summary>
        /// A replay never starts at or before this game time. StartRecord resets it to 0.
        /// </summary>
        public float keyTime = 0;
        public float replayTime = 0;
        public ReplayStatus status;
        public const int ALLPLAYER = 12;
        private Action onReplayEnd;

        private Transform[] recordPlayers;
        private Ball ball;

        /// <summary>
        /// Index of the frame the replay starts from. search2Frame starts its scan just after it.
        /// </summary>
        private int frame;
        private float matchTime;
        private float startTime;

        public static string P_FORWARDSPEED = "ForwardSpeed";
        public static string P_RIGHTSPEED = "RightSpeed";
        public static string P_SPEED = "Speed";

        public void StartRecord(Transform[] players, Ball ball)
        {
            // Both lists return their frames to the pool, so a new recording starts empty without
            // allocating again.
            this.pool.Recycle(this.frameDataList);
            this.pool.Recycle(this.goalList);

            this.status = ReplayStatus.Recording;

            recordPlayers = players;

            this.ball = ball;

            keyTime = 0;
        }

        void setPlayerInfo(Transform player, PlayerData playerdata)
        {
            // A null transform leaves that slot holding whatever it held before.
            if (player == null)
            {
                return;
            }


            //获得位置
            playerdata.pos = player.transform.position;
            playerdata.rot = player.transform.rotation;
            playerdata.anim0 = NONE;
            playerdata.anim1 = NONE;

            // An inactive player keeps its position and rotation and gets anim0 = NONE, while its
            // speed values are left as they were.
            if (player.gameObject.activeInHierarchy == true)
            {
                //获得animator状态
                Animator animator = player.GetComponent<Animator>();
                AnimatorStateInfo currentBaseStateInfo = getCurrentState(animator, MatchPlayer.BASE_LAYER);
                AnimatorStateInfo currentUpperStateInfo = getCurrentState(animator, MatchPlayer.UPPER_LAYER);

                playerdata.anim0 = currentBaseStateInfo.fullPathHash;
                playerdata.anim0Time = currentBaseStateInfo.normalizedTime;

                playerdata.forwardspeed = animator.GetFloat(MatchReplayer.P_FORWARDSPEED);
                playerdata.rightspeed = animator.GetFloat(MatchReplayer.P_RIGHTSPEED);
                playerdata.speed = animator.GetFloat(MatchReplayer.P_SPEED);

            }
            else
            {

            }
        }


        /// <summary>
        /// During a transition the target state is reported, so recording and comparisons use the
        /// state being entered.
        /// </summary>
        AnimatorStateInfo getCurrentState(Animator animator, int layer)
        {
            if ( animator.IsInTransition(layer) == true )
            {
                return animator.GetNextAnimatorStateInfo(layer);
            }
            else
            {
                return animator.GetCurrentAnimatorStateInfo(layer);
            }
        }
        
		public void Pause()
        {
            this.status = ReplayStatus.Pause;
        }

        public void Resume()
        {
            this.status = ReplayStatus.Recording;
        }

        public void AddInfo(float gameTime, float deltaTime)
        {
            if (this.status != ReplayStatus.Recording)
            {
                return;
            }

            // At 2000 frames the oldest frame goes back to the pool first, which keeps the buffer
            // as a rolling window.
            if (frameDataList.Count >= MAXLIST)
            {
                pool.RecycleItem(frameDataList[0]);
                frameDataList.RemoveAt(0);
            }
            FrameData frame = pool.NewItem();
            frame.pos = ball.transform.position;
            frame.rot = ball.transform.rotation;
            frame.goal = false;
            frame.time = gameTime;
            for (int i = 0; i < recordPlayers.Length; ++i)
            {
                setPlayerInfo(recordPlayers[i], frame.players[i]);
            }
            frameDataList.Add(frame);
        }

		private bool isFirstFrame;

        public void Replay(Action end,float replayTime  = 6.0f)
        {

            // With fewer than 10 frames the callback runs at once and the status is left
            // unchanged.
            if (frameDataList.Count < 10)
            {
                end();
                return;
            }
			
			isFirstFrame = true;
            onReplayEnd = end;
            this.status = ReplayStatus.Playing;

            // Scans back from the second-to-last frame. It stops when the span to the last frame
            // reaches replayTime, when the frame's time is at or before keyTime, or at index 1.
            // For example, with the last frame at 100.0 and replayTime 6, it stops at the first
            // frame timed at or before 94.0, or at or before 97.5 if keyTime is 97.5.
            frame = frameDataList.Count - 2;
            while (frame > 1)
            {

                if (frameDataList[frameDataList.Count - 1].time - frameDataList[frame].time >= replayTime)
                {
                    break;
                }

                if (frameDataList[frame].time <= keyTime)
                {
                    break;
                }


                --frame;
            }
            startTime = matchTime = frameDataList[frame].time;

            //待机状态下   回放的时候animator的speed控制为0
            for (int i = 0; i < recordPlayers.Length; ++i)
            {
                Transform player = recordPlayers[i];
                if (player == null) { continue; }
                // Freezing the animators lets updateAnimation step them by the scaled delta
                // instead of real time.
                player.GetComponent<Animator>().speed = 0;
            }
        }

        /// <summary>
        /// Restores animators and calls the end callback once; calling it while no replay plays
        /// only restores speeds.
        /// </summary>
        public void Skip()
        {
            foreach (Transform humanBody in recordPlayers)
            {
                if (humanBody == null) { continue; }
                humanBody.GetComponent<Animator>().speed = 1;
            }

            if (this.status != ReplayStatus.Playing)
            { return; }

            // The status returns to Recording before the callback runs.
            this.status = ReplayStatus.Recording;
            onReplayEnd();

            onReplayEnd = null;
        }

        /// <summary>
        /// Returns true only when this call applied a replay frame.
        /// </summary>
        public bool Update()
        {
            if (this.status != ReplayStatus.Playing)
            {

                return false;
            }

            // Replay time advances at playSpeed times the real frame delta.
            float deltaTime = Time.deltaTime * playSpeed;
            matchTime += deltaTime;

            // Once the start index passes the buffer or 6 s of replay time have elapsed, nothing
            // more is applied. Skip runs only if the elapsed time also exceeds the replayTime
            // field.
            if (frame > frameDataList.Count - 2 || (matchTime - startTime) >= 6.0f)
            {
				if( matchTime - startTime > replayTime )
				{
					Skip();
				}
                return false;
            }

            FrameData frame0, frame1;
            float t;
            search2Frame(out frame0, out frame1, out t);
            // A null frame1 means the replay clock has passed the last recorded frame, so the
            // replay ends.
            if (frame1 == null)
            {

                Skip();
                return false;
            }

            ball.transform.position = Vector3.Lerp(frame0.pos, frame1.pos, t);
            ball.transform.rotation = Quaternion.Slerp(frame0.rot, frame1.rot, t);
            ball.UpdateShadow();

            for (int i = 0; i < recordPlayers.Length; ++i)
            {
                Transform player = recordPlayers[i];
                if (player == null) { continue; }


                PlayerData data0 = frame0.players[i];
                PlayerData data1 = frame1.players[i];
                if (data0 == null)
                {
                    continue;
                }
                //位置
                player.transform.position = Vector3.Lerp(data0.pos, data1.pos, t);

                //角度
                player.transform.rotation = Quaternion.Slerp(data0.rot, data1.rot, t);

                //animator
                Animator animator = player.GetComponent<Animator>();
                // On the first replay frame blendAnimation jumps straight to the state; on later
                // frames it crossfades.
                blendAnimation(animator, MatchPlayer.BASE_LAYER, data0.anim0, data1.anim0, data0.anim0Time, data1.anim0Time, t, this.isFirstFrame);
                updateAnimation(animator, deltaTime);

                if (player.gameObject.activeInHierarchy == true)
                {
                    //moving
                    animator.SetFloat(MatchReplayer.P_FORWARDSPEED, Mathf.Lerp(data0.forwardspeed, data1.forwardspeed, t));
                    animator.SetFloat(MatchReplayer.P_RIGHTSPEED, Mathf.Lerp(data0.rightspeed, data1.rightspeed, t));
                    animator.SetFloat(MatchReplayer.P_SPEED, Mathf.Lerp(data0.speed, data1.speed, t));
                }
                else
                {
                }
            }
            if (this.isFirstFrame == true)
            {
                this.isFirstFrame = false;
            }
            return true;
        }

        /// <summary>
        /// Unfreezes the animator just long enough to advance it manually by deltaTime, then
        /// freezes it again so it does not also run on real time.
        /// </summary>
        private void updateAnimation(Animator animator, float deltaTime)
        {
            animator.speed = 1.0f;
            animator.Update(deltaTime);
            animator.speed = 0.0f;
        }


        private void blendAnimation(Animator animator, int layer, int anim0, int anim1, float anim0Time, float anim1Time, float t, bool isFirst)
        {
            int stateId = 0;
            float n = 0;
            // For the same state, normalized time is interpolated, and a wrap is handled by adding
            // 1. For example, 0.9 to 0.1 at t = 0.5 gives lerp(0.9, 1.1) = 1.0, which becomes 0.0
            // after the integer part is removed.
            if (anim0 == anim1)
            {
                //播放同一个动画
                if (anim0Time < anim1Time)
                {
                    n = Mathf.Lerp(anim0Time, anim1Time, t);

                }
                else
                {
                    n = Mathf.Lerp(anim0Time, anim1Time + 1, t);
                }

                stateId = anim0;
            }
            else
            {
                //播放不同动画
                n = anim1Time * t;
                stateId = anim1;
            }

            //防止进位
            n = n - (int)n;

            AnimatorStateInfo currentStateInfo = getCurrentState(animator, layer);
            float transDur = 0.0f;
            // The animator is switched only when the target differs from the state it is in or
            // entering. Otherwise it keeps running through updateAnimation.
            if (stateId != currentStateInfo.fullPathHash)
            {
                transDur = 0.15f;
            }

            if (transDur > 0)
            {
                
                if (isFirst == true)
                {
                    animator.Play(stateId, layer, n);
                }
                else
                {
                    animator.CrossFade(stateId, transDur, layer, n);
                }
            }
            else
            {

            }
        }

        /// <summary>
        /// Finds the first frame after the start index timed later than matchTime and pairs it with
        /// the frame before it. That frame is never later than matchTime, so t lies in [0, 1). For
        /// example, frames at 10.0 and 10.1 with matchTime 10.03 give t = 0.3.
        /// </summary>
        private void search2Frame(out FrameData data0, out FrameData data1, out float t)
        {
            for (int i = frame + 1; i < frameDataList.Count; ++i)
            {

                if (frameDataList[i].time > matchTime)
                {
                    data1 = frameDataList[i];
                    data0 = frameDataList[i - 1];
                    t = (matchTime - data0.time) / (data1.time - data0.time);
                    return;
                }
            }

            data0 = null;
            data1 = null;
            t = 0;

        }
    }
}
