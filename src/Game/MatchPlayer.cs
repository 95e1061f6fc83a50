/*
 * Drives one on-pitch player from server data and, for the local player, sends input back to the
 * server. Server movement events and animation events are queued through SetMovementEvent and
 * PlayAction. UpdateEvent takes movement events off the queue at a pace set by the sync interval
 * and the ping, turns each one into a one-segment motion plan and picks a pending animation id.
 * UpdateAnimation applies the pending animation with a crossfade, moves the transform to the
 * predicted pose and sets the animator speed parameters. UpdateController samples input and sends
 * m_userinput_tos messages. Instances must come from CreatePlayer, because init creates the queues
 * and the animator reference that the other methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RennoTro;
using message;
using TsiU;
using press;

namespace Game
{
    public class MatchPlayer : MonoBehaviour, IEntity, IPlayer
    {

        /// <summary>
        /// Animator layer indices. MatchReplayer also uses them when it records and restores state.
        /// </summary>
        public static readonly int BASE_LAYER = 0;
        public static readonly int UPPER_LAYER = 1;

        /// <summary>
        /// Button ids polled by UpdateController each frame. Each press or release of one of these
        /// sends a message carrying that id.
        /// </summary>
        private static readonly int[] KEY_LIST = new int[] {
			  2
			, 3
			, 4
		};

        public ulong ID { get; private set; }
        public int PlayerID { get; private set; }
        public string Name { get; private set; }
        public bool IsAI { get; private set; }

        private Animator _animator;

        /// <summary>
        /// Animation id waiting to be applied by UpdateAnimation; a negative value means none.
        /// UpdateEvent fills it in and UpdateAnimation resets it to -1.
        /// </summary>
        private int _pendingAnimationRequest;
        /// <summary>
        /// The animation last started through UpdateAnimation; -1 means none has been started yet.
        /// </summary>
        private int _currentAnimation = -1;

        /// <summary>
        /// Server timestamp, in milliseconds, of the last movement event consumed. A value of 0
        /// means the next event is treated as the first one.
        /// </summary>
        private int _lastMovementTimestamp = 0;
        /// <summary>
        /// Game time, in seconds, before which UpdateEvent takes no further movement event.
        /// </summary>
        private float _nextRetrieveEventTimestamp = 0;

        private SpatialAttributes _phyxAttribute;
        private MotionPlan _motionPlan;
        private UserControl _userControl;
        public float[] UserControlRawDataCache
        {
            get { return _userControl.RawDataCache; }

            // The setter is empty, so assignments to this property are ignored.
            private set { }
        }
        private Queue<MovementEvent> _cachedMovementEvent;
        private Queue<AnimationEvent> _cachedAnimationEvent;

        public static MatchPlayer CreatePlayer(ulong id, int playerId, string name, bool isAI)
        {
            // Instantiates the model chosen for playerId. If instantiation yields no GameObject,
            // the method returns null and nothing is attached.
            GameObject player = GameObject.Instantiate(ResMgr.Instance.GetObj(MatchUtil.GetPlayerModel(playerId),true)) as GameObject;
            if (player == null)
            {
                return null;
            }

            GameObject containerObj = GameStarter.instance.GetMatchContainer();
            player.transform.parent = containerObj.transform;

            MatchPlayer e = player.AddComponent<MatchPlayer>();
            // init runs before the identity fields are set, and it creates the queues that
            // SetMovementEvent, PlayAction and Reset need.
            e.init();

            e.ID = id;
            e.IsAI = isAI;
            e.PlayerID = playerId;
            e.Name = name;

            player.AddComponent<PlayerSkin>();

            player.AddComponent<PlayerEffect>();

            return e;
        }

        public void Reset()
        {
            _cachedMovementEvent.Clear();
            // Plans zero-duration, zero-velocity motion to the current pose, so the player stays
            // where it is until new events arrive.
            updateMotionPlane(new GCore.TimeAbs(MatchTimer.instance.LastGameTime), this.transform.position, this.transform.forward, Vector3.zero, 0.0f);

            _cachedAnimationEvent.Clear();
            _nextRetrieveEventTimestamp = 0;
            _lastMovementTimestamp = 0;

            // Requests animation 9000 and clears the current animation, so the next
            // UpdateAnimation always starts it.
            _pendingAnimationRequest = 9000;
            _currentAnimation = -1;
        }

        /// <summary>
        /// Consumes at most one batch of movement events per call, and never before
        /// _nextRetrieveEventTimestamp. The 0.01 s tolerance lets an event due within that margin
        /// be taken a frame early.
        /// </summary>
        public int UpdateEvent(float gameTime, float deltaTime)
        {
            if (_cachedMovementEvent.Count == 0)
            {
                return 0;
            }

            if (MatchTimer.instance.LastGameTime < _nextRetrieveEventTimestamp - 0.01f)
            {
                return 0;
            }

            if (_cachedMovementEvent.Count > 50) //200ms产生一次数据， 超过10s的数据无法用， 清空
            {
                // Clearing both queues and both timestamps makes the next event taken count as a
                // first event, so ping is ignored for it.
                _cachedMovementEvent.Clear();
                _cachedAnimationEvent.Clear();

                _nextRetrieveEventTimestamp = 0;
                _lastMovementTimestamp = 0;
                return 0;
            }

            MovementEvent e = null;
            float duration = 0.0f;

            int ping = GameData.Instance.ServerPing;
            // The first event ignores ping. After that the ping is capped at 400 ms, which bounds
            // how many events are held back.
            if (_lastMovementTimestamp == 0)
            {
                ping = 0;
            }
            else
            {
                ping = Mathf.Min(ping, 400); //最大延迟为400ms
            }

            // sampleIdx is the number of queued events kept in reserve to cover latency. Integer
            // division: a ping of 300 with an interval of 200 gives 1.
            int sampleIdx = ping / MatchTimer.instance.ServerSyncInterval;
            int count = 1;
            if (_cachedMovementEvent.Count > sampleIdx)
            {
                // Takes half of the events beyond the reserve, and at least one. With 5 queued and
                // sampleIdx 1, round(4 * 0.5) = 2 events are dequeued. Only the last of them is
                // used, so the player skips ahead to catch up.
                count = Mathf.Max(Mathf.RoundToInt((_cachedMovementEvent.Count - sampleIdx) * 0.5f), 1);
            }
            for (int i = 0; i < count; ++i)
            {
                e = _cachedMovementEvent.Dequeue();
            }

            if (_lastMovementTimestamp == 0)
            {
                // A first event has no previous timestamp, so its duration is the interval times
                // the count dequeued. For example, 200 ms * 2 / 1000 = 0.4 s.
                duration = MatchTimer.instance.ServerSyncInterval * count / 1000.0f;
            }
            else
            {
                duration = (e.timestamp - _lastMovementTimestamp) / 1000.0f;
            }

            // When events are still queued beyond the reserve, the next one is taken after 80% of
            // the duration, which drains the backlog.
            if (_cachedMovementEvent.Count > sampleIdx)
            {
                _nextRetrieveEventTimestamp = MatchTimer.instance.LastGameTime + duration * 0.8f; // NOTE: A litter bit faster than duration
            }
            else
            {
                _nextRetrieveEventTimestamp = MatchTimer.instance.LastGameTime + duration;
            }
            _lastMovementTimestamp = e.timestamp;

            // The new plan runs from the current pose to the server pose over the duration.
            // Position uses pos_x and pox_z with height 0, and the angle is turned into a 2D
            // facing vector.
            updateMotionPlane(new GCore.TimeAbs(MatchTimer.instance.LastGameTime),
                new Vector3(message.Protocal.Int2Float(e.data.pos_x), 0, message.Protocal.Int2Float(e.data.pox_z)),
                GCore.MathUnity.AngleToVector2D(message.Protocal.Int2Float(e.data.angle)),
                new Vector3(message.Protocal.Int2Float(e.data.vel_x), 0, message.Protocal.Int2Float(e.data.vel_z)),
                duration
            );

            // Only when no animation is already pending is the locomotion animation chosen from
            // motion_type. Action keeps whatever is playing, unless nothing has played yet.
            if (_pendingAnimationRequest < 0)
            {
                switch (e.data.motion_type)
                {
                    case MotionType.LinearMove:
                        _pendingAnimationRequest = 9000;
                        break;
                    case MotionType.LockMove:
                        _pendingAnimationRequest = 9001;
                        break;
                    case MotionType.GKHoldingBallMove:
                        _pendingAnimationRequest = 9002;
                        break;
                    case MotionType.Action:
                        if (_currentAnimation < 0)
                        {
                            _pendingAnimationRequest = 9000;
                        }
                        break;
                }
            }

            AnimationEvent animEvent = null;
            // Drains every animation event stamped no later than the movement event just used.
            // Only the latest of them is applied, and later ones wait in the queue.
            while (_cachedAnimationEvent.Count != 0)
            {
                AnimationEvent temp = _cachedAnimationEvent.Peek();
                if (temp.timestamp > e.timestamp)
                {
                    break;
                }

                animEvent = _cachedAnimationEvent.Dequeue();
            }

            if (animEvent != null)
            {
                // An animation event overrides the locomotion choice made above.
                _pendingAnimationRequest = animEvent.data.anim_id;
            }

            return 0;
        }

        public int UpdateController(float gameTime, float deltaTime)
        {
            // Only the local player sends input. Every other player returns at once.
            if (ID != MatchData.Instance.SelfPlayer.id)
                return 0;

            _userControl.Update(gameTime, deltaTime);

            bool needSend = false;
            Vector3 dir = _userControl.GetShiftedDirectionWithCamera(MatchCameraManager.Instance.MatchCamera);

            // Each button that was just pressed or just released sends its own message, carrying
            // the camera-relative direction and the key state.
            for (int i = 0; i < KEY_LIST.Length; ++i)
            {
                if (_userControl.IsButtonJustPressed(KEY_LIST[i]))
                {
                    needSend = true;
					
                    message.m_userinput_tos msg = new message.m_userinput_tos();
                    msg.direction = new message.p_vector2();
                    msg.direction.x = dir.x;
                    // The world z component of the direction is sent as the message's y.
                    msg.direction.y = dir.z;
                    msg.key = KEY_LIST[i];
                    msg.key_state = message.KeyState.DOWN;
                    NetManager.instance.Send((int)ProtoIndexes.M_UserInput_Tos, msg);
                }
                else if (_userControl.IsButtonJustReleased(KEY_LIST[i]))
                {
                    needSend = true;

					
                    message.m_userinput_tos msg = new message.m_userinput_tos();
                    msg.direction = new message.p_vector2();
                    msg.direction.x = dir.x;
                    msg.direction.y = dir.z;
                    msg.key = KEY_LIST[i];
                    msg.key_state = message.KeyState.UP;
                    NetManager.instance.Send((int)ProtoIndexes.M_UserInput_Tos, msg);
                }
            }

            // With no button message this frame, a direction-only message with key 0 is sent once
            // the sample time has expired. The sample time is advanced only on this path.
            if (!needSend && _userControl.IsSampleTimeExpired(gameTime))
            {
                message.m_userinput_tos msg = new message.m_userinput_tos();
                msg.direction = new message.p_vector2();
                msg.direction.x = dir.x;
                msg.direction.y = dir.z;
                msg.key = 0;
                NetManager.instance.Send((int)ProtoIndexes.M_UserInput_Tos, msg);
                _userControl.UpdateNextSampleTime(gameTime);
            }

            return 0;
        }

        public void SetMovementEvent(MovementEvent v)
        {
            _cachedMovementEvent.Enqueue(v);
        }

        public void PlayAction(AnimationEvent v)
        {
            _cachedAnimationEvent.Enqueue(v);
        }

        /// <summary>
        /// The pending request restarts the animation when it differs from the current one or when
        /// the current one does not loop. Repeating a request for a non-looping animation therefore
        /// replays it.
        /// </summary>
        public int UpdateAnimation(float gameTime, float deltaTime)
        {
            if (_pendingAnimationRequest >= 0)
            {
                bool requestNewAnimation = false;
                if (_currentAnimation != _pendingAnimationRequest || !AnimationLoopingInfo.IsLooping(_currentAnimation))
                {
                    requestNewAnimation = true;
                }

                if (requestNewAnimation)
                {
                    _currentAnimation = _pendingAnimationRequest;
                    // The state is addressed by the id's decimal text, with a 0.15 s crossfade on
                    // layer 0. HandleAnimationStart then announces the change.
                    _animator.CrossFade(_pendingAnimationRequest.ToString(), 0.15f, 0, 0f);
                    HandleAnimationStart(_pendingAnimationRequest);
                }

                _pendingAnimationRequest = -1;
            }
            // The motion plan stays null until the first updateMotionPlane call. Until then the
            // transform is not moved and the velocity stays at its default.
            if (_motionPlan != null)
            {
                _motionPlan.PredictMotion(out _phyxAttribute, new GCore.TimeAbs(gameTime));

                transform.position = _phyxAttribute.position;
                transform.forward = _phyxAttribute.facing;
            }

            if (_currentAnimation == 9000)
            {
                // Animation 9000 gets Speed as velocity magnitude over 7; for example, 3.5 units/s
                // gives 0.5.
                _animator.SetFloat("Speed", _phyxAttribute.velocity.magnitude / 7.0f);
            }
            else if (_currentAnimation == 9001)
            {
                // Animation 9001 uses velocity in the player's local frame, so ForwardSpeed
                // follows the facing and RightSpeed the sideways motion, each divided by 2.
                Vector3 localSpeed = transform.worldToLocalMatrix.MultiplyVector(_phyxAttribute.velocity);
                _animator.SetFloat("ForwardSpeed", localSpeed.z / 2.0f);
                _animator.SetFloat("RightSpeed", localSpeed.x / 2.0f);
            }
            else if (_currentAnimation == 9002)
            {
                _animator.SetFloat("Speed", _phyxAttribute.velocity.magnitude / 2.0f);
            }

            return 0;
        }

        private void init()
        {
            _lastMovementTimestamp = 0;
            _nextRetrieveEventTimestamp = 0;

            _motionPlan = null;
            _phyxAttribute = new SpatialAttributes();

            _animator = GetComponent<Animator>();

            _userControl = new UserControl();

            _cachedMovementEvent = new Queue<MovementEvent>();
            _cachedAnimationEvent = new Queue<AnimationEvent>();

            _pendingAnimationRequest = -1;
        }

        /// <summary>
        /// The first call creates a LINEAR_LERP plan. Later calls reuse motion 0 and restart it
        /// from the current transform and velocity, so a new target never makes the player jump.
        /// </summary>
        private void updateMotionPlane(GCore.TimeAbs startGameTime, Vector3 pos, Vector3 facing, Vector3 velocity, float duration)
        {
            if (_motionPlan == null)
            {
                _motionPlan = MotionPlanner.instance.GetLocomotionPlan(startGameTime, this, MotionTypeConst.MotionType.LINEAR_LERP, pos, facing, velocity);
            }
            else
            {
                _motionPlan.SetStartGameTime(startGameTime);
                _motionPlan.GetMotion(0).SetStartSpatialAttribute(this.GetPosition(), this.GetFacing(), this.GetVelocity());
                _motionPlan.GetMotion(0).SetEndSpatialAttribute(pos, facing, velocity);
            }

            _motionPlan.GetMotion(0).SetDuration(duration);
        }

        public Vector3 GetPosition()
        {
            return this.transform.position;
        }
        public Vector3 GetFacing()
        {
            return this.transform.forward;
        }
        public Vector3 GetVelocity()
        {
            return _phyxAttribute.velocity;
        }
        public float GetMaxSpeedWhileTurning(float turningAngle)
        {
            return 0.0f;
        }
        public float GetMaxAcceleration(float speed)
        {
            return 0.0f;
        }
        public float GetMaxTurningAngularSpeed(float speed)
        {
            return 0.0f;
        }
        public float GetMaxDeacceleration(float speed)
        {
            return 0.0f;
        }

        /// <summary>
        /// Plays immediately and sets the animator speed to 1, bypassing _pendingAnimationRequest
        /// and _currentAnimation, so UpdateAnimation does not see this change.
        /// </summary>
        public void PlayAnimation(int animid)
        {
            _animator.speed = 1.0f;
            _animator.Play(animid.ToString());
        }

        public void SetInfo(ulong id, string name, bool isAI)
        {
            ID = id;
            Name = name;
            IsAI = isAI;

            // Lets other components on this GameObject refresh their display. No error is raised
            // if none handles the message.
            SendMessage("UpdatePlayerInfo", SendMessageOptions.DontRequireReceiver);
        }

        void HandleAnimationStart(int animId)
        {
            MatchEventData data1 = new MatchEventData();
            data1.val0 = (int)PlayerID;
            data1.val1 = animId;
            // Sends PlayerID, not ID, along with the animation id. The dispatcher plays no sound
            // for AnimationChange.
            MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.AnimationChange, data1);
        }
    }
}
