/*
 * Owns the cameras under the scene object "Cameras": a match camera, a follow camera for goals and
 * a replay camera controller. InitMatch must run first; it adds the camera components, collects
 * every Camera under the root and switches them off. StartMatch reads per-scene settings, copies
 * them into the controllers (mirrored for the home side) and switches to the match camera.
 * GoMatch, GoGoal and GoReplay set CurrentStatus and change the active camera, and Update, called
 * each frame, takes the first active camera as MainCamera, steps the replay controller during
 * replays and hides players too close to it.
 */
using System;
using RennoTro;
using UnityEngine;
using Random = UnityEngine.Random;
using Game.Cameras;

namespace Game
{
	public class MatchCameraManager : Singleton<MatchCameraManager>
	{
		
		private Camera _MainCamera;
		public Camera MainCamera
		{
			get
			{
				return _MainCamera;
			}
		}
		
		private CameraBase _MatchCamera;
		public Camera MatchCamera
		{
			get
			{
				return _MatchCamera.Cam;
			}
		}
		
		private CameraBase OutMatchCamera;
		
		private ReplayCameraController ReplayController;
		
		private Camera[] AllCams;
		
		private Transform CameraRoot;
		public MatchCameraStatus CurrentStatus;
		
		#region 比赛中配置字段
		/// <summary>
		/// These defaults are overwritten by scene config values in StartMatch.
		/// </summary>
		public float fov;
		public Rect CameraRect = new Rect(0.2f, 0.3f, 0.6f, 0.4f);
		public Vector3 originPos = new Vector3(16.5f, 9.5f, 38f);
		public Vector3 originR = new Vector3(30, 180, 0);
		public float deltaX = 0.15f;
		public float StartX = 5f;
		public float deltaZ = -0.3f;
		public float StartZ = 10f;
		public float MinRZ = 25f;
		public float Za = 0.8f;
		public float Zb = 0.5f;
		public float Xa = 0.5f;
		public float Xb = 0.5f;
		
		public float Zmax = 57;
		public float Zmin = 25;
		public float Xmax = 25;
		public float Xmin = 6;
		public Transform player;
		public Transform ball;
		
		//进球相机配置
		public Vector3 GoalPos = new Vector3(-0.4f, 4.59f, -13.2f);
		/// <summary>
		/// Goal camera offset and rotation relative to its follow target; GoGoal mirrors them for
		/// the other end.
		/// </summary>
		public Vector3 GoalRot = new Vector3(10.65f, 0f, 0f);

		//平移速度
		public float xspeed = 0.1f;
		public float yspeed = 0.1f;
		#endregion
	
		public void InitMatch()
		{
			CameraRoot = GameObject.Find("Cameras").transform;
			_MatchCamera = CameraRoot.Find("MatchCamera").gameObject.AddComponent<MCamera0>();
			OutMatchCamera = CameraRoot.Find("OutMatchCamera").gameObject.AddComponent<FollowCamera>();

			ReplayController = new ReplayCameraController(CameraRoot.Find("ReplayCamera"));
			
			// Passing true includes inactive objects, so cameras switched off later are still
			// found by SearchUsedCamera.
			AllCams = CameraRoot.GetComponentsInChildren<Camera>(true);
			DisableAll();
		}
		
		public void StartMatch()
		{
			GameCfg.SceneConfig sceneCfg = GameCfg.GameConfig.camera.GetSceneCfg(Singleton<SceneMgr>.Instance.CurScene);
			
			fov = sceneCfg.GetSceneF1("fov");
			CameraRect = sceneCfg.GetSceneF4("camrect");
			originPos = sceneCfg.GetSceneF3("oripos");
			originR = sceneCfg.GetSceneF3("orirot");
			deltaX = sceneCfg.GetSceneF1("deltax");
			StartX = sceneCfg.GetSceneF1("startx");
			deltaZ = sceneCfg.GetSceneF1("deltaz");
			StartZ = sceneCfg.GetSceneF1("startz");
			MinRZ = sceneCfg.GetSceneF1("minrz");
			Za = sceneCfg.GetSceneF1("za");
			Zb = sceneCfg.GetSceneF1("zb");
			Xa = sceneCfg.GetSceneF1("xa");
			Xb = sceneCfg.GetSceneF1("xb");
			
			Zmax = sceneCfg.GetSceneF1("zmax");
			Zmin = sceneCfg.GetSceneF1("zmin");
			Xmax = sceneCfg.GetSceneF1("xmax");
			Xmin = sceneCfg.GetSceneF1("xmin");

			xspeed = sceneCfg.GetSceneF1("xspeed");
			yspeed = sceneCfg.GetSceneF1("yspeed");
			
			MCamera0 cameraCtrl = _MatchCamera as MCamera0;
			cameraCtrl.Cam.fieldOfView = fov;
			// On the home side the view moves to the opposite end: z and x limits are reflected
			// across the field size and yaw is turned 180. With a field length of 100, Zmin 25 and
			// Zmax 57 become Zmin 43 and Zmax 75, so min stays below max.
			if (Singleton<MatchData>.Instance.IsHome)
			{
				cameraCtrl.originPos = new Vector3(originPos.x, originPos.y, MatchUtil.FieldSize.y - originPos.z);
				cameraCtrl.originR = new Vector3(originR.x, originR.y + 180, originR.z);
				cameraCtrl.Zmin = MatchUtil.FieldSize.y - Zmax;
				cameraCtrl.Zmax = MatchUtil.FieldSize.y - Zmin;
				cameraCtrl.Xmin = MatchUtil.FieldSize.x - Xmax;
				cameraCtrl.Xmax = MatchUtil.FieldSize.x - Xmin;
			}
			else
			{
				cameraCtrl.originPos = originPos;
				cameraCtrl.originR = originR;
				cameraCtrl.Zmin = Zmin;
				cameraCtrl.Zmax = Zmax;
				cameraCtrl.Xmin = Xmin; 
				cameraCtrl.Xmax = Xmax;
			}
			cameraCtrl.CameraRect = CameraRect;
			cameraCtrl.deltaX = deltaX;
			cameraCtrl.StartX = StartX;
			cameraCtrl.deltaZ = deltaZ;
			cameraCtrl.StartZ = StartZ;
			cameraCtrl.MinRZ = MinRZ;
			cameraCtrl.Za = Za;
			cameraCtrl.Zb = Zb;
			cameraCtrl.Xa = Xa;
			cameraCtrl.Xb = Xb;
			cameraCtrl.xspeed = xspeed;
			cameraCtrl.yspeed = yspeed;
			
			FollowCamera outCamCtrl = OutMatchCamera as FollowCamera;
			outCamCtrl.xspeed = xspeed;
			outCamCtrl.yspeed = yspeed;
			
			// player and ball are public fields, passed here as they stand.
			_MatchCamera.Init(player, ball);
			OutMatchCamera.Init(player, ball);
			OutMatchCamera.target = player;
			
			ReplayController.Init(player, ball);
			
			CameraRoot.gameObject.SetActive(true);
			
			GoMatch();
		}
		
		/// <summary>
		/// 切换到比赛相机
		/// </summary>
		public void GoMatch()
		{
			CurrentStatus = MatchCameraStatus.Playing;
			DisableAll();
			_MatchCamera.gameObject.SetActive(true);
			_MatchCamera.Sync();
			Debuger.Log("使用比赛相机");
		}
		
		/// <summary>
		/// 切换到进球相机
		/// </summary>
		public void GoGoal(int goalDirection, Transform target)
		{
			CurrentStatus = MatchCameraStatus.Goal;
			DisableAll();
			OutMatchCamera.gameObject.SetActive(true);
			// The goal camera starts from the match camera's pose, so the view does not jump on
			// the switch.
			OutMatchCamera.transform.position = _MatchCamera.transform.position;
			OutMatchCamera.transform.rotation = _MatchCamera.transform.rotation;
			
			FollowCamera outCamCtrl = OutMatchCamera as FollowCamera;
			outCamCtrl.target = target;
			// Pairs (0, home) and (1, away) use GoalPos and GoalRot as given; other cases negate z
			// and add 180 to yaw, e.g. GoalPos z -13.2 becomes 13.2.
			if (goalDirection == 0 && Singleton<MatchData>.Instance.IsHome
				|| goalDirection == 1 && !Singleton<MatchData>.Instance.IsHome) {
				outCamCtrl.RelativePos = GoalPos;
				outCamCtrl.RelativeRot = GoalRot;
			}else {
				outCamCtrl.RelativePos = new Vector3(GoalPos.x, GoalPos.y, -GoalPos.z);
				outCamCtrl.RelativeRot = new Vector3(GoalRot.x, GoalRot.y + 180, GoalRot.z);
			}

			Debuger.Log("使用进球相机");
		}
		
		/// <summary>
		/// 切换到回放相机
		/// </summary>
		public void GoReplay(int goalDirection)
		{
			CurrentStatus = MatchCameraStatus.Replay;
			// No camera is activated directly here; the replay controller is only given the attack
			// direction, reset and stepped once.
			DisableAll();
			ReplayController.AtkDirection = goalDirection;
			ReplayController.Reset();
			ReplayController.Update();
			Debuger.Log("使用回放相机");
		}
		
		public void EndReplay()
		{
			// Only the replay cameras are switched off; CurrentStatus stays Replay until a Go
			// method or Disable changes it.
			ReplayController.DisableAll();
		}
		
		public void Disable()
		{
			DisableAll();
			CurrentStatus = MatchCameraStatus.None;
			CameraRoot.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Switches off all three camera sets and re-shows every player, undoing any hiding done by
		/// TogglePlayer.
		/// </summary>
		private void DisableAll()
		{
			ReplayController.DisableAll();
			OutMatchCamera.gameObject.SetActive(false);
			_MatchCamera.gameObject.SetActive(false);
			
			var players = MatchPlayerManager.instance.Players;
			foreach(var p in players)
			{
				p.gameObject.SetActive(true);
			}
		}
		
		private Camera SearchUsedCamera()
		{
			// Returns the first camera active in the hierarchy, in the order collected by
			// InitMatch, and falls back to the match camera.
			foreach(var c in AllCams)
			{
				if (c.gameObject.activeInHierarchy)
				{
					return c;
				}
			}
			
			return _MatchCamera.Cam;
		}
		
		/// <summary>
		/// MainCamera is refreshed first because TogglePlayer measures distances from it.
		/// </summary>
		public void Update()
		{
			_MainCamera = SearchUsedCamera();
			if (CurrentStatus == MatchCameraStatus.Replay)
			{
				ReplayController.Update();
			}
			TogglePlayer();
		}
		public float MIN_DIST=3;
		void TogglePlayer()
		{
			Camera mainCam = MainCamera;
			var players = MatchPlayerManager.instance.Players;
			foreach(var p in players)
			{
				float dist = Vector3.Distance(p.transform.position, mainCam.transform.position);
				// A player 2.9 from the camera is deactivated; one at 3.0 stays shown.
				p.gameObject.SetActive(dist >= MIN_DIST);
			}
		}
	}
}
