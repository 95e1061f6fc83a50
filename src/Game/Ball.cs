/*
 * Smooths the ball's movement between server updates. Network code queues movement events with
 * SetMovementEvent; StepEvent, called each tick, decides when to take the next event and how many
 * stale ones to skip, then records a start pose from the ball's current position and velocity and
 * a target pose from the event. Step interpolates position and velocity from start to target over
 * the event's duration, keeps the ball at least one radius above the ground, spins it by its
 * speed, moves its shadow and emits smoke above a speed threshold. Reset clears the queue and
 * timing, so the next event is handled as a fresh start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GCore;
using message;

namespace Game
{
	public class Ball : MonoBehaviour
	{
		//球半径
		public const float defaultRadius = 0.15f;

		/// <summary>
		/// Timestamp of the last consumed event; 0 means none has been taken yet, which StepEvent
		/// treats as a fresh start.
		/// </summary>
		private int _lastMovementTimestamp = 0;

		//下次取球数据事件
		private float _nextRetrieveEventTimestamp = 0;//服务器时间

		//动画
		private float _duration;//插值持续时间

		/// <summary>
		/// Start of the current interpolation (game time, position, velocity), captured when an
		/// event is taken; Step moves from these to _targetPos and _targetVelocity over _duration
		/// seconds.
		/// </summary>
		private float _baseGameTime = 0;
		private Vector3 _basePos;
		private Vector3 _targetPos;
		private Vector3 _baseVelocity;
		private Vector3 _targetVelocity;
		/// <summary>
		/// Current interpolated velocity, read for rolling and smoke.
		/// </summary>
		private Vector3 _velocity;

		//缓存数据
		private Queue<BallMovementEvent> _cachedMovementEvent;
		//阴影
		private Transform		_shadowTF;

		//球烟雾效果！策划求的
		ParticleSystem BallSmoke;
		string SMOKENAME="Fx/ftboll_smoke";
		/// <summary>
		/// Step emits SmokeEmitSpeed particles per call while speed exceeds this value.
		/// </summary>
		float SmokeBallMinSpeed=10.0f;
		int SmokeEmitSpeed=5;

		/// <summary>
		/// Runs at construction, before the component is attached; the shadow is looked up in Awake.
		/// </summary>
		public Ball(){
			_velocity = Vector3.zero;
			_cachedMovementEvent = new Queue<BallMovementEvent>();

			_nextRetrieveEventTimestamp = 0;
			_lastMovementTimestamp = 0;
		}

		public static Ball instance { get; private set; }
		/// <summary>
		/// Instantiates the ball prefab, parents it under the match container and adds this
		/// component, which is stored in instance; returns null when no GameObject is produced.
		/// GameStarter.StartMatch must have created the match container first.
		/// </summary>
		public static Ball CreateBall()
		{
			GameObject ball=Object.Instantiate(Singleton<ResMgr>.Instance.GetObj("Match/Ball")) as GameObject;
			if (ball == null) {
				return null;
			}

			GameObject matchCon = GameStarter.instance.GetMatchContainer ();
			ball.transform.parent = matchCon.transform;
			instance = ball.AddComponent<Ball>();

			return instance;
		}

		void Awake(){
			_shadowTF =  transform.Find("shadow");
			// The smoke object is parented to the ball so it moves with it.
			GameObject ball=Object.Instantiate(Singleton<ResMgr>.Instance.GetObj(SMOKENAME)) as GameObject;
			BallSmoke=ball.GetComponentInChildren<ParticleSystem>();
			ball.transform.parent=transform;
			
		}

		public void Reset(Vector3 pos){
			// The height is zeroed and then raised to the radius, so the ball always restarts at y
			// = 0.15, whatever height is passed.
			pos.y = 0;
			pos.y = Mathf.Max(defaultRadius, pos.y);

			_cachedMovementEvent.Clear();
			_baseVelocity = _targetVelocity = _velocity = Vector3.zero;
			_targetPos = pos;
			transform.position = pos;
			_nextRetrieveEventTimestamp = 0;
			_lastMovementTimestamp = 0;
		}

		public void SetMovementEvent(BallMovementEvent v)
		{
			_cachedMovementEvent.Enqueue(v);
		}
			
		public void StepEvent(float gameTime, float deltaTime)
		{
			if (_cachedMovementEvent.Count == 0) {
				return;
			}

			// Waits until match time (seconds) reaches the scheduled retrieve time, with 10 ms of
			// slack.
			if (MatchTimer.instance.LastGameTime < _nextRetrieveEventTimestamp - 0.01f) {
				return;
			}

			// A backlog of more than 50 events is discarded entirely and timing restarts.
			if (_cachedMovementEvent.Count > 50) {
				_cachedMovementEvent.Clear();
				_nextRetrieveEventTimestamp = 0;
				_lastMovementTimestamp = 0;
				return;
			}

			BallMovementEvent ev = null;
			int ping = Singleton<GameData>.Instance.ServerPing;
			// Ping allowance: none on the first event, otherwise capped at 400 ms.
			if (_lastMovementTimestamp == 0) {
				ping = 0;
			}else {
				ping = Mathf.Min(ping, 400);
			}

			// Events allowed to stay buffered to cover the ping, by integer division: ping 250
			// with interval 100 gives 2.
			int thresholdEventCount = ping / MatchTimer.instance.ServerSyncInterval;

			int removeEventCount = 1;
			// With more than the allowance queued, half the excess (at least one) is consumed at
			// once: 8 queued with allowance 2 consumes 3; otherwise exactly one.
			if (_cachedMovementEvent.Count > thresholdEventCount ) {
				//事件过多， 缓存数据
				removeEventCount = Mathf.Max(Mathf.RoundToInt((_cachedMovementEvent.Count - thresholdEventCount) * 0.5f), 1);
			}

			//取得最新的数据
			for (int i = 0; i < removeEventCount; ++i) {
				// Only the last dequeued event is used; earlier ones are skipped.
				ev = _cachedMovementEvent.Dequeue();
			}



			if (_lastMovementTimestamp == 0) {
				// With no previous timestamp, the duration is the sync interval times the events
				// consumed, in seconds: interval 100 and 3 events give 0.3.
				_duration = (MatchTimer.instance.ServerSyncInterval * removeEventCount) / 1000f;
			}else
			{
				//取得事件持续时间
				//从服务器里获取事件时间，两个事件时间节点会有间隔。
				_duration = (ev.timestamp - _lastMovementTimestamp) / 1000f;
			}

			//下次取球数据事件需要等待，这里计算持续时间

			if (_cachedMovementEvent.Count > thresholdEventCount) {
				// Still behind after consuming, so the next event is taken after 80% of the
				// duration to catch up.
				_nextRetrieveEventTimestamp = MatchTimer.instance.LastGameTime + _duration * 0.8f;
			}else {
				_nextRetrieveEventTimestamp = MatchTimer.instance.LastGameTime + _duration;
			}

			_lastMovementTimestamp = ev.timestamp;
			//取得球的数据赋值

			//当次持续时间，

			_basePos = transform.position;
			// Starting from the rendered pose keeps motion continuous even if the previous
			// interpolation had not finished.
			_baseVelocity = _velocity;
			_baseGameTime = MatchTimer.instance.LastGameTime;

			///获取服务器的位置和速度坐标，赋值给球
			_targetPos.Set(message.Protocal.Int2Float(ev.data.pos.x), message.Protocal.Int2Float(ev.data.pos.y), message.Protocal.Int2Float(ev.data.pos.z));//目标位置
			// Server values are integers; Protocal.Int2Float converts each component.
			_targetVelocity.Set(message.Protocal.Int2Float(ev.data.vel.x), message.Protocal.Int2Float(ev.data.vel.y), message.Protocal.Int2Float(ev.data.vel.z));//目标速度
		}

		/// <summary>
		/// Called each tick after StepEvent; places the ball by how far gameTime has moved past
		/// _baseGameTime within _duration.
		/// </summary>
		public void Step(float gameTime, float deltaTime)
		{
			Vector3 current;

			Vector3 localCurrPos = transform.position;
			float durationTime = gameTime - _baseGameTime;

			// Past the duration the ball holds at the target position, and _velocity keeps its
			// last interpolated value, not the target velocity.
			if( durationTime >  _duration)
			{
				current = _targetPos;
				current.y = Mathf.Max(defaultRadius, current.y);
			}
			else
			{
				float t = 1;
				// A zero duration would divide by zero, so t stays 1. Example: base time 10.0,
				// duration 0.2 and gameTime 10.05 give t = 0.25.
				if (!MathUnity.IsZero(_duration, 0.00001f)) {
					t = Mathf.Clamp01((gameTime - _baseGameTime) / _duration);
				}
				current = Vector3.Lerp(_basePos, _targetPos, t);
				current.y = Mathf.Max(defaultRadius, current.y);
				_velocity = Vector3.Lerp(_baseVelocity, _targetVelocity, t);
			}

			transform.position = current;

			rotationUpdate(deltaTime);

			//烟雾效果
			if (_velocity.magnitude>SmokeBallMinSpeed) {
			// Only runs while speed exceeds SmokeBallMinSpeed.
			BallSmoke.Emit(SmokeEmitSpeed);
			}
		}

		/// <summary>
		/// Rolls the ball about up × velocity = (vz, 0, -vx), turning speed / 0.9420001 × 180 ×
		/// deltaTime degrees: speed 9.42 over 0.02 s gives 36 degrees. Rotation is skipped when
		/// speed is near zero.
		/// </summary>
		private void rotationUpdate(float deltaTime)
		{
			float speed = _velocity.magnitude;


			if (!MathUnity.IsZero(speed, 0.00001f)) {
				Vector3 normal = new Vector3(_velocity.z, 0, -_velocity.x);
				normal.Normalize();
				
				transform.Rotate(normal, speed / 0.9420001f * 180 * deltaTime  ,Space.World);

			}

			//更新影子
			UpdateShadow ();
		}

		public void UpdateShadow()
		{
			// The shadow is a child of the ball, so its world position and rotation are reset on
			// every call to cancel the ball's spin and keep it at height 0.05 under the ball.
			_shadowTF.position = new Vector3 (transform.position.x, 0.05f, transform.position.z);
			_shadowTF.eulerAngles = Vector3.right * 90;
		}
	}
}
