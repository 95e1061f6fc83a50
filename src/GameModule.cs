/*
 * Runs the client's account login, gateway link and match session over HTTP forms and sockets, and
 * routes match messages from the server into game data, match events and UI. Init registers the
 * SDK callbacks and socket handlers; Update must run every frame so the gateway socket is pumped,
 * heartbeats go out and a lost link asks for a new gateway address. Login goes Login_1 (a protobuf
 * account record), then Login_2 (JSON with the match server address and key), then a scene change,
 * a socket connect and an M_LOGIN message whose reply starts the match and the ping loop. Most
 * HTTP requests run as coroutines on GameCenter, kept in fields so a repeated request stops the
 * one before it. Shared fields such as Login1Msg, login2Data and loginkey carry results from one
 * step to the next, so the steps must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using SimpleJson;
using Game;
using message;
using ProtoBuf;
using UnityEngine;
using GNetwork;
using TsiU;
using System.Security;

public class GameModule : Singleton<GameModule>
{
	/// <summary>
	/// Filled by LoginComplete from the parsed SDK login message; it stays null until the first
	/// login callback arrives.
	/// </summary>
	public Dictionary<string, string> FNSdkLoginDic { get; private set;}
	/// <summary>
	/// Set only in agent builds; otherwise it stays null.
	/// </summary>
	private FNSdkCallbackUnity mFNSdkCallbackUnity;

	GameData mGameData;
	MatchData mMatchData;
	UIManager mUIMgr;
	NetManager netMgr;

	/// <summary>
	/// Caches the shared managers once at construction, so later code reads these fields rather
	/// than looking the singletons up again.
	/// </summary>
	public GameModule()
	{
		mGameData = Singleton<GameData>.instance;
		mUIMgr = Singleton<UIManager>.instance;
		netMgr = TSingleton<NetManager>.instance;
		mMatchData = Singleton<MatchData>.Instance;
	}

	private void FNSdkInit()
	{
		// Outside agent builds no callback is registered, so LoginComplete never runs and the
		// Agent_* fields in GameData keep whatever values they already had.
		if (!GlobalCfg.IsAgent)
		{
			return;
		}

		Debuger.Log("FNSdkInit");

		mFNSdkCallbackUnity = FNSdkCallbackUnity.Instance;
		// Each callback name is bound to a handler that takes the raw message string; only
		// LoginComplete acts on the content, while the others only log it.
		mFNSdkCallbackUnity.AddListener("FnSdkInitFailed", FnSdkInitFailed);
		mFNSdkCallbackUnity.AddListener("LoginError", LoginError);
		mFNSdkCallbackUnity.AddListener("LoginCancel", LoginCancel);
		mFNSdkCallbackUnity.AddListener("LoginComplete", LoginComplete);
		mFNSdkCallbackUnity.AddListener("LoginOutSuccess", LoginOutSuccess);
		mFNSdkCallbackUnity.AddListener("FnSdkNotNewVersion", FnSdkNotNewVersion);
		mFNSdkCallbackUnity.AddListener("FnSdkPaySuccess", FnSdkPaySuccess);
		mFNSdkCallbackUnity.AddListener("FnSdkInitSupprotFunction", FnSdkInitSupprotFunction);
	}

	private void FNSdkUpdate()
	{
	}

	private void FNSdkQuit()
	{
		FNSdk.Instance().ReleaseSDKAndExitApp();
	}

	private Dictionary<string, string> ParseMsg(string msg)
	{
		var data = new Dictionary<string, string>();

		// The '}' itself is kept, so "uid=7}tail" leaves "uid=7}" and the value becomes "7}"; with
		// no '}' the string is used whole.
		var i = msg.LastIndexOf('}');
		if (i != -1) { // Really dirty..
			msg = msg.Substring(0, i + 1);
		}

		string[] pairs;
		if (msg.Contains("@")) {
			pairs = msg.Split(new char[]{'@'});
		}
		else {
			pairs = msg.Split(FNSdkCallbackUnity.SeparatorChar);
		}

		foreach (string pair in pairs) {
			string[] arr = pair.Split('=');
			string key = arr[0].Trim();
			string value = arr[1].Trim();
			// Indexer assignment, so a repeated key keeps its last value instead of throwing.
			data[key] = value;
		}

		return data;
	}

	private void FnSdkInitFailed(string msg)
	{
		Debuger.Log("FnSdkInitFailed:" + msg);
	}

	private void LoginComplete(string msg)
	{
		Debuger.Log("LoginComplete:" + msg);

		// The message must carry name, uid and ext; the dictionary indexer throws at the first
		// missing key, and any field assigned before it has already been written.
		FNSdkLoginDic = ParseMsg(msg);
		mGameData.Agent_Uname = FNSdkLoginDic["name"];
		mGameData.Agent_UID = FNSdkLoginDic["uid"];
		mGameData.Agent_ext = FNSdkLoginDic["ext"];

		// The login screen may not be open when the SDK answers; GameData still keeps the account,
		// and Login_1 later sends it in the name, uid and ext fields.
		UILogin uiLogin = mUIMgr.GetMain<UILogin>();
		if (uiLogin == null) {
			return;
		}

		uiLogin.SetLoginAccount(mGameData.Agent_Uname);
	}

	private void LoginError(string msg)
	{
		Debuger.Log("LoginError:" + msg);
	}

	private void LoginCancel(string msg)
	{
		Debuger.Log("LoginCancel:" + msg);
	}

	private void LoginOutSuccess(string msg)
	{
		Debuger.Log("LoginOutSuccess:" + msg);
	}

	private void FnSdkNotNewVersion(string msg)
	{
		Debuger.Log("FnSdkNotNewVersion:" + msg);
	}

	private void FnSdkPaySuccess(string msg)
	{
		Debuger.Log("FnSdkPaySuccess:" + msg);
	}

	private void FnSdkInitSupprotFunction(string msg)
	{
		Debuger.Log("FnSdkInitSupprotFunction:" + msg);
	}



	public void Init()
	{
		// SDK listeners first, then socket handlers for login, match, ping, role center, gateway
		// and guide messages.
		FNSdkInit();
		InitLogin();
		InitMatch();
		InitSystem();
		InitGameCenter();
		InitGWLoginNet ();
		InitNewGuid ();
	}

	/// <summary>
	/// Must be driven every frame by the owner; without it the gateway socket is not processed and
	/// neither heartbeats nor reconnects happen.
	/// </summary>
	public void Update()
	{
		NetUpdate();
	}

	#region 比赛网关 推送
	private void InitGWLoginNet()
	{
		Debuger.Log ("InitGWLoginNet");
		// Close events feed OnLostConnect; heartbeat replies reset the retry counter, and login
		// replies fire the stored onLoginOk.
		NetReqGWLoginManager.instance.ListenClose (OnLostConnect);
		NetReqGWLoginManager.instance.RegHandler<GWHeartBeat> ((int)MessageType.GW_HEARTBEAT, OnGWHeratBeat);
		NetReqGWLoginManager.instance.RegHandler<RetGWLoginToc> ((int)MessageType.REQ_GW_LOGIN, OnGWLogin);
	}

	private void NetUpdate()
	{
		// The gateway socket is processed first, so a heartbeat reply received this frame updates
		// ReviceHeartTime before SendHeartPack measures its age.
		NetReqGWLoginManager.instance.Update ();

		LostCheck ();

		SendHeartPack ();
	}

	/// <summary>
	/// Unity calls this on pause and resume. On resume a fresh address is requested when the
	/// gateway socket is down or the state is exactly LOGIN_OK; other states on a connected socket
	/// are left to finish their own attempt.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		Debuger.Log("----  OnApplicationPause RequestGWAddr " + paused,LogColor.cyan);
		if (paused)
		{
			Debuger.Log("程序进入后台时 RequestGWAddr " + paused,LogColor.cyan);
		}
		else
		{
			if (!NetReqGWLoginManager.instance.IsConnected || NetReqGWLoginManager.CurrentGWState == GWLoginState.LOGIN_OK) {
				Debuger.Log ("**********  程序从后台进入前台时 RequestGWAddr " + paused,LogColor.cyan);
				NetReqGWLoginManager.instance.SetReEnter (true);
				Singleton<GameModule>.Instance.RequestGWAddr ();
			}
		}
	}

	/// <summary>
	/// cutTime marks the wall-clock time of the last check; curTime sums frame time since then.
	/// </summary>
	DateTime cutTime;
	float curTime = 0;
	Action GetSeverTimeAction;
	//连接检测
	private void LostCheck()
	{
		// Checks about once a second: curTime grows by Time.deltaTime each frame, and once it
		// passes 1 the wall-clock gap since the previous check is compared with SleepWaitTime (600
		// s). That case only logs; both markers reset either way.
		if (curTime > 1)
		{
			var totalSeconds = (DateTime.Now - cutTime).TotalSeconds;

			if (NetReqGWLoginManager.IsPauseApp && NetReqGWLoginManager.instance.IsConnected && ((int)NetReqGWLoginManager.CurrentGWState)>=(int)GWLoginState.GOT_ADDR && totalSeconds > SleepWaitTime) {
				
				Debuger.Log ("LostCheck 程序从后台进入前台时 超过600 s  Destory  ",LogColor.cyan);
			}

			cutTime = DateTime.Now;
			curTime = 0;
		}
		curTime += Time.deltaTime;
	}

	//连接心跳
	void SendHeartPack()
	{
		//间隔随心跳频率 发送心跳 或超时重连
		var offsetTime = Time.realtimeSinceStartup - NetReqGWLoginManager.instance.ReviceHeartTime;

		// Once logged in to the gateway, a heartbeat goes out each time SendHeartTime comes due;
		// the next due time is set by the gateway manager. With no answer for 5 heartbeats (or no
		// link), the address is asked again once a heartbeat interval, at most 6 times in a row.
		if (NetReqGWLoginManager.instance.IsConnected && ((int)NetReqGWLoginManager.CurrentGWState)>=(int)GWLoginState.LOGIN_OK && offsetTime <= NetReqGWLoginManager.HeartPackTime*5) {
			// SendHeartTime is the next due time; SetSendHeartTime moves it forward after each
			// send, so one heartbeat goes out per interval.
			if (Time.realtimeSinceStartup >= NetReqGWLoginManager.instance.SendHeartTime) {
				SendGWHeratBeat ();
				NetReqGWLoginManager.instance.SetSendHeartTime ();
			}

		} else if (Time.realtimeSinceStartup >= NetReqGWLoginManager.instance.SendHeartTime && offsetTime > NetReqGWLoginManager.HeartPackTime*5) {
			// linkTotalTimes is reset only by OnGWHeratBeat; other callers of RequestGWAddr, such
			// as resume, leave it alone, so after the sixth try this path stays idle until a
			// heartbeat reply arrives.
			if (linkTotalTimes > 5) {
				return;
			}
			if (NetReqGWLoginManager.instance.IsConnected) {
				// The old socket is closed first so the Connect started after the new address
				// arrives begins from a closed link.
				NetReqGWLoginManager.instance.Disconnect (false);
			}
			RequestGWAddr ();
			linkTotalTimes++;
			NetReqGWLoginManager.instance.SetSendHeartTime ();
		}
	}


	/// <summary>
	/// linkTotalTimes counts heartbeat-driven retries, LinkCount counts close callbacks while
	/// logged in, and isLostConnect stops counting until RequestGWAddr clears it.
	/// </summary>
	int linkTotalTimes = 0;
	int LinkCount = 0;
	bool isLostConnect = false;
	/// <summary>
	/// Counts close callbacks only while logged in: calls 1 to 50 only count, and the 51st
	/// disconnects and asks for a new address. RequestGWAddr clears isLostConnect at once, so
	/// counting starts again from zero.
	/// </summary>
	void OnLostConnect()
	{
		if (!isLostConnect && ((int)NetReqGWLoginManager.CurrentGWState)>=(int)GWLoginState.LOGIN_OK) {
			LinkCount++;
			if (LinkCount > 50) {
				Debuger.Log ("当本地网络断开  OnLostConnect", LogColor.red);
				isLostConnect = true;
				LinkCount = 0;
				NetReqGWLoginManager.instance.Disconnect (false);
				RequestGWAddr ();
			}
		}
	}


	//发送心跳包
	public void SendGWHeratBeat()
	{
		// Sent with no body; the server's pong arrives in OnGWHeratBeat.
		NetReqGWLoginManager.instance.Send((int)MessageType.GW_HEARTBEAT);
	}
		
	//请求连接
	public void SendReqGWLogin(Action loginOk)
	{
		// Sends the nickname and the key from the last address reply. loginOk is stored after
		// sending and is called once by OnGWLogin on a zero RetCode; a later call replaces a
		// pending callback.
		Debuger.Log ("SendReqGWLogin************",LogColor.cyan);
		ReqGWLoginTos msg_tos = new ReqGWLoginTos();
		msg_tos.Name = Singleton<PlayerSetting>.Instance.NickName;
		msg_tos.Key = NetReqGWLoginManager.Key.ToString();
		Debuger.Log("发送请求登录队伍服务器...SendReqGWLogin" + "  msg.Name " + msg_tos.Name + " msg.Key  " + msg_tos.Key, LogColor.cyan);
		NetReqGWLoginManager.instance.Send((int)MessageType.REQ_GW_LOGIN, msg_tos);
		onLoginOk = loginOk;
	}
	//服务器Pong包
	void OnGWHeratBeat(GWHeartBeat get)
	{
		Debuger.Log ("**** OnGWLoginHeratBeat ------>>>> " + Time.realtimeSinceStartup, LogColor.cyan);
		// This time feeds SendHeartPack's timeout test, and clearing linkTotalTimes restores the
		// full reconnect budget.
		NetReqGWLoginManager.instance.ReviceHeartTime = Time.realtimeSinceStartup;
		linkTotalTimes = 0;
	}

	Action onLoginOk;
	void OnGWLogin(RetGWLoginToc get)
	{
		Debuger.Log("summary  ************  OnGWLogin  ************  " + get.RetCode, LogColor.red);

		// Zero means success, and the callback is cleared so a repeated reply cannot fire it
		// twice. On failure the state never reaches LOGIN_OK, so SendHeartPack sends no
		// heartbeats.
		if (get.RetCode == 0) {
			if (onLoginOk != null) {
				onLoginOk ();
				onLoginOk = null;
			}
		}else{
			Debuger.Log ("OnGWLogin failure");
			Singleton<UIManager>.instance.ShowTip ("OnGWLogin failure !!! " + get.RetCode);
		}
	}
		
	#endregion

	#region 新手 queue
	void InitNewGuid(){
		Debuger.Log ("InitNewGuid");
		// The pause reply reuses the AI-managed message type but has its own message id.
		netMgr.RegHandler<m_aimanaged_toc>(((int)MessageType.M_PAUSE_GAME), OnPauseGame);
	}

	public void RequestPauseGame(bool isPause)
	{
		Debuger.Log ("请求暂停比赛 RequestPauseGame *********  " + isPause,LogColor.red);

		m_pause_game_tos msg = new m_pause_game_tos();
		msg.yes = isPause;
		netMgr.Send(((int)MessageType.M_PAUSE_GAME), msg);
	}

	public void OnPauseGame(m_aimanaged_toc get)
	{
		Debuger.Log("m_aimanaged_toc  " + get, LogColor.cyan);
		// A yes reply opens the new-player guide; a no reply only logs.
		if (get.yes){
			Singleton<UIManager>.Instance.OpenUI<UINewGuide> ();
		}else{
			Debuger.Log ("m_aimanaged_toc error  ",LogColor.boldRed);
		}
	}
	#endregion
	#region 登录阶段
	protected void InitLogin()
	{
		// The match login reply arrives on the game server socket opened in EnterMatchSceneOK.
		netMgr.RegHandler<m_login_toc>(((int)MessageType.M_LOGIN), onLoginToc);
	}

	//账号_1 获取单服信息
	public void Login_1()
	{
		//0 输入密码 1 注册 2 创角 3 直接连接
		if (!string.IsNullOrEmpty (Singleton<PlayerSetting>.Instance.Account)) {
			// A saved account goes straight to connecting; none means the player starts at
			// password entry.
			Singleton<PlayerSetting>.instance.NewGuideId = 3;
		} else {
			Singleton<PlayerSetting>.instance.NewGuideId = 0;
		}
		Singleton<UIManager>.Instance.MsgUI.ShowLoading ("自动登陆中...");
		// The signature covers command, account, version, device id, platform and the shared key
		// in that order, leaving out password and r, so the server must join the same fields the
		// same way. Encoding.ASCII turns any non-ASCII character into '?' before signing.
		var c = ((int)MessageType.LOGIN).ToString();

		var a = Singleton<PlayerSetting>.instance.Account;
		var p = Singleton<PlayerSetting>.instance.Pwd;
		var ver = "1";
		var dev = SystemInfo.deviceUniqueIdentifier;
		var device = MatchUtil.GetPlatform();
		var r = "0";
		var part = c + a + ver + dev + device + MD5Key;
		var sign = GameUtil.EnycptData(Encoding.ASCII.GetBytes(part));

		// "0" in agent builds and "1" otherwise.
		var debug = GlobalCfg.IsAgent ? "0" : "1";

		var req = GlobalCfg.ServerIP + ":" + GlobalCfg.ServerPORT + LOGIN0;
		var form = new WWWForm ();
		form.AddField ("c", c);
		form.AddField ("a", a);
		form.AddField ("p", p);
		form.AddField ("ver", ver);
		form.AddField ("dev", dev);
		form.AddField ("device", device);
		form.AddField ("r", r);
		form.AddField ("sign", sign);
		form.AddField ("platform_id", GlobalCfg.AgentID);
		form.AddField ("debug", debug);
		// Agent fields come from LoginComplete; in non-agent builds they are whatever GameData
		// holds.
		form.AddField("name", mGameData.Agent_Uname);
		form.AddField("uid", mGameData.Agent_UID);
		form.AddField ("ext", mGameData.Agent_ext);

		Debuger.Log ("name=" + mGameData.Agent_Uname);
		Debuger.Log ("uid=" + mGameData.Agent_UID);
		Debuger.Log ("ext=" + mGameData.Agent_ext);

		Debuger.Log("Login_1");

		// The earlier request is stopped so only one reply is handled, and the stopped request's
		// answer is ignored.
		if (Login_1Coroutine != null) {
			GameCenter.instance.StopCoroutine(Login_1Coroutine);
		}

		Login_1Coroutine = _Login_1(req, form);
		GameCenter.instance.StartCoroutine(Login_1Coroutine);
	}

	IEnumerator _Login_1(string req, WWWForm form)
	{
		var www = new WWW(req, form);
		Debuger.Log(req);
		yield return www;

		Debuger.Log("Login_1 returned");

		// The loading text is hidden whatever the outcome, including network errors.
		Singleton<UIManager>.Instance.MsgUI.HideLoading ();

		if (!string.IsNullOrEmpty(www.error)) {
			Debuger.Log("登陆错误=" + www.error);
			yield break;
		}

		int cmd;
		byte[] body;
		// Splits the reply into a command id and a protobuf body; the command decides which
		// message type the body is decoded as.
		NetUtil.ParseHeader(www.bytes, out cmd, out body);
				
		var ms = new MemoryStream(body);
		// An error reply is kept in Login1Error; a login reply stores the server-issued account
		// and password in PlayerSetting for the next auto login.
		if (cmd == ((int)ERROR_TYPE.MSG_ERROR)) {
			Login1Error = Serializer.Deserialize<RetErrorMsg> (ms);
			Debuger.Log ("login1 errcode=" + Login1Error.RetCode);
		} else if (cmd == ((int)MessageType.LOGIN)) {
			Login1Msg = Serializer.Deserialize<RetLoginMsg> (ms);
			Singleton<PlayerSetting>.instance.Account = Login1Msg.Account;
			Singleton<PlayerSetting>.instance.Pwd = Login1Msg.Password;
			Debuger.Log ("login1 success.");
			LoginEndLog();
			// Set by Login_2 when it had to run Login_1 first; it is cleared before the call so
			// Login_2 runs only once.
			if(ContinueLogin2)
			{
				ContinueLogin2 = false;
				Login_2();
			}
		} else {
			Debuger.Log ("unknown cmd:" + cmd);
		}


	}

	void LoginEndLog()
	{
		// In agent builds the SDK gets login, server choice and enter-game reports, plus role
		// creation at level "1" for a new player.
		if (GlobalCfg.IsAgent) {
			FNSdk.Instance ().LogLoginFinish (mGameData.Agent_UID);
			var info = Uri.EscapeDataString (GlobalCfg.AgentID + "_" + mGameData.Agent_UID);
			var level = Singleton<MatchData>.instance.level.ToString ();
			var serverID = mGameData.ServerID.ToString ();
			var serverName = "server" + mGameData.ServerID;
			FNSdk.Instance ().LogSelectServer (level, GlobalCfg.AgentID.ToString (), serverID);
			var account = Login1Msg.Account;
			FNSdk.Instance ().LogEnterGame (account, account, level, serverID, "server"+serverID);
			if (Login1Msg.IsNewbie) {
				FNSdk.Instance ().LogCreateRole (account, account, serverID, serverName);
				FNSdk.Instance ().LogRoleLevel ("1", serverID);
			}
		}
		// Each successful Login_1 opens the gateway link unless the socket is already connected.
		if(!NetReqGWLoginManager.instance.IsConnected)
		{
			RequestGWAddr();
		}
	}
	//账号_2 登陆 取队伍服地址
	public void Login_2()
	{
		// Without an account from Login_1 this runs Login_1 and resumes through ContinueLogin2; if
		// that attempt fails the flag stays set, so the next successful Login_1 continues here.
		if (Login1Msg == null || string.IsNullOrEmpty(Login1Msg.Account))
		{
			ContinueLogin2 = true;
			Login_1();
			return;
		}
		OnLogin_MatchSever();
	}
		
	void OnLogin_MatchSever()
	{
		var a = Login1Msg.Account;
		var p = Login1Msg.Password;
		var ver = "1";
		var dev = SystemInfo.deviceUniqueIdentifier;
		// Only the iPhone player reports "ios"; every other platform, editor included, reports
		// "android", unlike Login_1, which uses MatchUtil.GetPlatform.
		var device = Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";

		var model = "0";
		var oid = string.Empty;
		var ticket = string.Empty;

		// This signature leaves out the command and the password: account, version, device id,
		// platform and the shared key.
		var part = a + ver + dev + device+ MD5Key;
		var sign = GameUtil.EnycptData(Encoding.ASCII.GetBytes(part));

		var req = GlobalCfg.ServerIP + ":" + GlobalCfg.ServerPORT + LOGIN1;
		var form = new WWWForm ();

		form.AddField ("a", a);
		form.AddField ("p", p);
		form.AddField ("ver", ver);
		form.AddField ("dev", dev);
		form.AddField ("device", device);
		form.AddField ("model", model);
		form.AddField ("oid", oid);
		form.AddField ("ticket", ticket);

		form.AddField ("sign", sign);
		// Adds device details to the form after the signed fields.
		GameUtil.AddSystemInfo (form);


		Debuger.Log("Login_2");
		if (Login_2Coroutine != null) {
			GameCenter.instance.StopCoroutine(Login_2Coroutine);
		}
		Login_2Coroutine = _Login_2(req, form);
		GameCenter.instance.StartCoroutine(Login_2Coroutine);

		// The loading text stays up through the scene change and is hidden by onLoginToc after the
		// match login reply.
		Singleton<UIManager>.Instance.MsgUI.ShowLoading ("连接比赛网关");
	}

	IEnumerator Login_1Coroutine,Login_2Coroutine;
	// 从比赛网关拿地址 GW_ADDR
	public void RequestGWAddr()
	{
		// Clears the lost-connection flag so OnLostConnect can count again.
		isLostConnect = false;
		var c = ((int)MessageType.QUERY_GW_ADDR).ToString();
		var a = Singleton<PlayerSetting>.instance.Account;

		// The same /msg endpoint as Login_1; the c field selects the request.
		var req = GlobalCfg.ServerIP + ":" + GlobalCfg.ServerPORT + LOGIN0;
		var version = GlobalCfg.Version;

		var form = new WWWForm ();
		form.AddField ("c", c);
		form.AddField ("a", a);
		form.AddField ("version", version);

		Debuger.Log("RequestGWAddr");
		if (GWCoroutine != null) {
			GameCenter.instance.StopCoroutine(GWCoroutine);
		}
		GWCoroutine = _RequestGWAddr(req, form);
		GameCenter.instance.StartCoroutine(GWCoroutine);
	}

	IEnumerator GWCoroutine;
	public SimpleJson.JsonObject login2Data;
	public string loginkey;
	IEnumerator _RequestGWAddr(string req, WWWForm form)
	{
		var www = new WWW(req, form);
		Debuger.Log("_RequestGWAddr : " + req + " form " + form.ToString());
		yield return www;

		Debuger.Log("_RequestGWAddr returned :  " + www.text + "  www.bytes.Length " + www.bytes.Length, LogColor.cyan);
		Debuger.Log("获取网关服务器地址...111111111", LogColor.cyan);
		if (!string.IsNullOrEmpty(www.error)) {
			Singleton<UIManager>.instance.ShowTip("获取网关服务器错误：" + www.error);
			Debuger.Log("获取网关服务器地址：" + www.error, LogColor.cyan);
			yield break;
		}


		int cmd;
		byte[] body;
		NetUtil.ParseHeader(www.bytes, out cmd, out body);

		var ms = new MemoryStream(body);

		// Each fresh address resets the connect-failure counter, so OnConnectedGWAddr gets its
		// full retry budget.
		connectGatewayTime = 0;

		if (cmd == ((int)ERROR_TYPE.MSG_ERROR)) {
			Login1Error = Serializer.Deserialize<RetErrorMsg> (ms);
			Debuger.Log ("获取网关服务器地址 errcode=" + Login1Error.RetCode,LogColor.red);
			Singleton<UIManager>.instance.ShowTip("_RequestGWAddr errcode=" + Login1Error.RetCode);
		} else if (cmd == ((int)MessageType.QUERY_GW_ADDR)) {
			RetGWAddr msg_toc = Serializer.Deserialize<RetGWAddr> (ms);
			Debuger.Log ("获取网关服务器地址 success.");
			var ad = msg_toc.Address;
			// An address without ':' ends the request silently, leaving the gateway unconnected.
			if (!ad.Contains (":")) {
				yield break;
			}
			var s = ad.Split (':');
			NetReqGWLoginManager.instance.SetIp (s [0]);
			// Example: "host:9000" sets ip "host" and port 9000; parts after a second ':' are
			// ignored, and int.Parse throws on a non-numeric port.
			NetReqGWLoginManager.instance.SetPort (int.Parse (s [1]));
			NetReqGWLoginManager.instance.SetKey (msg_toc.Key);

			Debuger.Log ("获取网关服务器地址...ad " + ad + " Key  " + msg_toc.Key, LogColor.red);

			NetReqGWLoginManager.instance.Connect (OnConnectedGWAddr);
		}
	}

	int connectGatewayTime = 0;
	void OnConnectedGWAddr(bool isConnected)
	{
		// Success sets CONNECT_OK and sends the gateway login, whose success callback OnGWLoginOk
		// moves the state to LOGIN_OK.
		if (isConnected) {
			Debuger.Log("连接网关服务器成功 获取网关服务器地址.OnConnectedGWAddr..isConnected",LogColor.red);
			NetReqGWLoginManager.instance.SetGWState (GWLoginState.CONNECT_OK);
			Singleton<GameModule>.Instance.SendReqGWLogin (OnGWLoginOk);
			connectGatewayTime = 0;
		} else {
			Debuger.Log("获取网关服务器地址.    ERROR..**********", LogColor.boldRed);
			// Failures retry the same address: the counter goes 1 to 6 and a retry is made while
			// it is at most 5, so five retries follow the first failure before it waits for the
			// next RequestGWAddr.
			connectGatewayTime++;
			if (connectGatewayTime <= 5) {
				NetReqGWLoginManager.instance.Connect (OnConnectedGWAddr);
			}
		}
	}

	void OnGWLoginOk()
	{
		Debuger.Log("连接网关服务器登录成功  OnGWLoginOk + NetReqGWLoginManager.UIEnter" + NetReqGWLoginManager.UIEnter, LogColor.red);
		NetReqGWLoginManager.instance.SetGWState (GWLoginState.LOGIN_OK);
		// A new gateway login counts as an answer: the link gets its full heartbeat timeout.
		NetReqGWLoginManager.instance.ReviceHeartTime = Time.realtimeSinceStartup;
	}

	IEnumerator _Login_2(string req, WWWForm form)
	{
		var www = new WWW(req, form);
		Debuger.Log(req);
		yield return www;

		Debuger.Log("Login_2 returned");

		// On a network error nothing here hides the loading text shown by OnLogin_MatchSever.
		if (!string.IsNullOrEmpty(www.error)) {
			Debuger.Log("登陆错误：" + www.error);
			yield break;
		}
		
		login2Data = SimpleJson.SimpleJson.DeserializeObject<SimpleJson.JsonObject> (www.text);

		// The presence of "Key" alone decides success; EnterMatchSceneOK later also needs
		// "Address" in the same object.
		if (login2Data.ContainsKey ("Key")) {
			Debuger.Log ("login2 sucess =" + login2Data[0] + " " + login2Data[1] + " " + login2Data[2] + " " + login2Data[3]);
			Singleton<UIManager>.Instance.ShowTip ("登陆成功");
			GoMatchAndConnect ();

		} else {
			Debuger.Log ("login2 errcode:" + login2Data[0]);
		}
	}

	public void GoMatchAndConnect()
	{
		// The callback is set before GoMatch so the scene manager can call EnterMatchSceneOK once
		// the match scene is ready.
		Singleton<SceneMgr>.instance.onEnterMatchOK = EnterMatchSceneOK;
		Singleton<SceneMgr>.instance.GoMatch();
	}

	void EnterMatchSceneOK()
	{
		// Reads "host:port" from the last successful Login_2 reply; the key is kept for the
		// M_LOGIN message sent in onConnectedRet.
		var s = login2Data["Address"].ToString().Split(':');
		if (login2Data.ContainsKey ("Key")) {
			loginkey = login2Data["Key"].ToString();
		}
		Singleton<MatchData>.Instance.IP = login2Data["Address"].ToString();

		var gamehost = s[0];
		var gameport = int.Parse(s[1]);

		Debuger.Log("gamehost=" + gamehost + ":" + gameport);
		NetManager.instance.Connect(gamehost, gameport, onConnectedRet);
		Singleton<UIManager>.Instance.MsgUI.ShowLoading("连接比赛服务器");
	}

	void onConnectedRet(bool isConnected)
	{
		// On connect this sends M_LOGIN with the nickname, loginkey and current mode; the reply is
		// handled by onLoginToc.
		if (isConnected) {
			TLogger.INFO("connect gameserver successfully");

			m_login_tos msg_tos = new m_login_tos ();
			msg_tos.name = Singleton<PlayerSetting>.Instance.NickName;
			msg_tos.key = loginkey;
			msg_tos.game_mode = MatchData.CurrentMode;
			NetManager.instance.Send(((int)MessageType.M_LOGIN), msg_tos);
		} else {
			TLogger.ERROR("connect failed");
		}
	}


	void onLoginToc(m_login_toc get)
	{
		Debuger.Log("onLoginToc", LogColor.cyan);

		// A nonzero reason stops here, leaving the loading text shown.
		if (get.reason != 0)
		{
			Debuger.Log(string.Format("onAuthKey failed ---->{0}", get.reason), LogColor.boldRed);
			return;
		}

		// Match data is filled before StartMatch reads it, and pinging starts at once. The total
		// time is scaled by 1000, so 300 becomes 300000, and the UI gets count_down minus one plus
		// whether state is nonzero.
		mMatchData.InitData(get);
		StartPing();
		mGameData.MatchTotalTime = get.total_match_time * 1000;
		MatchTimer.instance.RealTime = get.cur_game_time;
		MatchManager.Instance.StartMatch(get);
		mUIMgr.MsgUI.ShowTip("进入游戏服务器成功");
		mUIMgr.MsgUI.HideLoading();
		
		mUIMgr.OpenMain(MainUIState.MATCH);
		mUIMgr.GetMain<UIMatch>().StartMatch(get.count_down - 1, get.state != 0);

		NewGuideMgr.instance.InitGameNewGuide();
	}
	#endregion

	#region 比赛阶段
	protected void InitMatch()
	{
		// Registers every in-match message handler on the game server socket.
		netMgr.RegHandler<m_entity_synchronization_event_toc>(((int)MessageType.M_SYNCHRONIZE_STATE), onEntitySynchronizationEventToc);
		netMgr.RegHandler<m_entity_anim_event_toc>(((int)MessageType.M_PLAY_ANI), onEntityAnimEventToc);
		netMgr.RegHandler<m_adduser_toc>(((int)MessageType.M_ADD_USER), onAddUser);
		netMgr.RegHandler<m_removeuser_toc>(((int)MessageType.M_REMOVE_USER), onRemoveUser);
		netMgr.RegHandler<m_midfielder_toc>(((int)MessageType.M_MID_PLAYER), onMiddle);
		netMgr.RegHandler<m_match_end_toc>(((int)MessageType.M_MATCH_END), onMatchEnd);
		netMgr.RegHandler<m_cutscenes_toc>(((int)MessageType.M_CUT), onCut);
		netMgr.RegHandler<m_finish_cutscenes_toc>(((int)MessageType.M_FINISH_CUT), onCutFinish);
		netMgr.RegHandler<m_triggering_event_toc>(((int)MessageType.M_TRIGGER), onTrigger);
		netMgr.RegHandler<m_evaluation_event_toc>(((int)MessageType.M_EVALUATION), onEvaluation);
		netMgr.RegHandler<m_aimanaged_toc>(((int)MessageType.M_AI_MANAGED), onAIManaged);
		netMgr.RegHandler<m_system_broadcast_toc>(((int)MessageType.M_BROADCAST), onSystemBoardcast);
		netMgr.RegHandler<m_kicked_out_toc>(((int)MessageType.M_KICK_OUT), KickedOut);
	}

	m_cutscenes_toc CurCutscene;

	/// <summary>
	/// Players are looked up by list position starting at 0, not by an id in the event; the first
	/// missing player ends the method, so the ball update for that message is skipped too.
	/// </summary>
	void onEntitySynchronizationEventToc(m_entity_synchronization_event_toc get)
	{
		MatchTimer.instance.RealTime = get.timestamp;

		int playerID = 0;
		foreach(var p in get.movement_event_list)
		{
			MatchPlayer player = MatchPlayerManager.instance.GetPlayer(playerID);
			if (player == null)
			{
				return;
			}
			// Energy is stored before the movement is applied to the player.
			mMatchData.UpdateEnegry(playerID,p.energy);
			player.SetMovementEvent(new MovementEvent(p, get.timestamp));
			playerID++;
		}
		Ball.instance.SetMovementEvent(new BallMovementEvent(get.ball_movement_event, get.timestamp));
	}

	void onEntityAnimEventToc(m_entity_anim_event_toc get)
	{
		// The first unknown player_id ends the method, so later animations in the list are not
		// played.
		foreach (var a in get.anim_event_list)
		{
			MatchPlayer player = MatchPlayerManager.instance.GetPlayer(a.player_id);
			if (player == null)
			{
				return;
			}
			player.PlayAction(new AnimationEvent(a, get.timestamp));
		}
	}

	void onAddUser(m_adduser_toc get)
	{
		// NPC names are filled in before the user info is stored and shown; the event's val0 of 1
		// marks a join.
		MatchUtil.GenerateNPCName(get.user_info);
		mMatchData.UpdateUserInfo(get.user_info);
		MatchPlayer player = MatchPlayerManager.instance.GetPlayer(get.user_info.player_id);
		if (player == null)
		{
			return;
		}
		player.SetInfo(get.user_info.id, get.user_info.name, get.user_info.is_npc);

		var data = new MatchEventData();
		data.val0 = 1;
		data.val1 = get.user_info.player_id;
		data.msg0 = get.user_info.name;
		MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.NewPlayer, data);
	}

	void onRemoveUser(m_removeuser_toc get)
	{
		MatchUtil.GenerateNPCName(get.user_info);
		mMatchData.UpdateUserInfo(get.user_info);
		MatchPlayer player = MatchPlayerManager.instance.GetPlayer(get.user_info.player_id);
		if (player == null)
		{
			return;
		}
		// The old name and id are read before SetInfo overwrites them, so the leave event reports
		// who left; val0 -1 marks a leave on the same NewPlayer key.
		var playerName = player.Name;
		var playerID = player.PlayerID;
		player.SetInfo(get.user_info.id, get.user_info.name, get.user_info.is_npc);

		var data = new MatchEventData();
		data.val0 = -1;
		data.val1 = playerID;
		data.msg0 = playerName;
		MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.NewPlayer, data);
	}

	void onMiddle(m_midfielder_toc get)
	{
		MatchUtil.StopAllPlayer();
		// At half time the clock is set to exactly half of MatchTotalTime.
		MatchTimer.instance.RealTime = mGameData.MatchTotalTime / 2;

		var data = new MatchEventData();
		data.val0 = get.count_down;
		MatchEventDispatcher.Instance.TrigerEvent (MatchEventKey.MiddleMatch,data);
	}

	void onMatchEnd(m_match_end_toc get)
	{
		MatchUtil.StopAllPlayer();
		MatchTimer.instance.RealTime = mGameData.MatchTotalTime;

		Singleton<MatchData>.instance.curExp = (int)get.cur_exp;
		Singleton<MatchData>.instance.matchEndrewardExp = get.reward_exp;
		// Compared before level is overwritten, so isLevelUP reflects this match's result.
		if (get.level > Singleton<MatchData>.instance.level) {
			Singleton<MatchData>.instance.isLevelUP = true;
		} else {
			Singleton<MatchData>.instance.isLevelUP = false;
		}
		Singleton<MatchData>.instance.level = get.level;
		Singleton<MatchData>.instance.playerStatistic = get.statistic_list;
		Singleton<MatchData>.Instance.HomeTeam.teamStatistic = get.home_statistic;
		Singleton<MatchData>.Instance.AwayTeam.teamStatistic = get.away_statistic;
		Singleton<MatchData>.instance.mvpPlayerID = get.mvp_id;
		Singleton<MatchEventDispatcher>.Instance.TrigerEvent (MatchEventKey.EndMatch, null);
		Singleton<UIManager>.Instance.OpenMain (MainUIState.MATCH_END);
		Singleton<UIManager>.Instance.CloseUI<UINewGuide>();
	}

	void onCut(m_cutscenes_toc get)
	{
		// Every cutscene is kept for SkipCut. Only type 1 is a goal: it is stored as lastgoal, its
		// cut plays and the guide is hidden until onCutFinish shows it again.
		CurCutscene = get;
		MatchUtil.StopAllPlayer();
		if (get.type == 1)
		{
			mMatchData.lastgoal = get;
			Singleton<OutMatchPlayer>.Instance.PlayGoalCut(get);
			Debuger.Log("another_playerid= " + get.another_playerid);
			Debuger.Log ("cut goal");
			NewGuideMgr.instance.SetGuideActive (false);
		}
	}

	void onTrigger(m_triggering_event_toc get)
	{
		var data = new MatchEventData();
		// val0 carries start_id for every event. Only id 1 (ball owner change) also updates the
		// holder and the scene sector; ids 5 and above 8 raise no event.
		data.val0 = get.start_id;
		if (get.event_id == 1)
		{
			mMatchData.CurrentHolder = get.start_id;
			MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.OwnerChange, data);
			Singleton<MatchScene>.instance.UpdateSector(get.start_id);
		}
		else if (get.event_id == 2)
		{
			MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.Pass, data);
		}
		else if (get.event_id == 4)
		{
			MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.Shoot, data);
		}
		else if (get.event_id == 3)
		{
			MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.SlidingTackle, data);
		}
		else if (get.event_id == 6)
		{
			MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.Dash, data);
		}
		else if (get.event_id == 7)
		{
			MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.SkillDribble, data);
		}
		else if (get.event_id == 8)
		{
			MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.ShortOfEnergy, data);
		}
	}

	void onCutFinish(m_finish_cutscenes_toc get)
	{
		Debuger.Log("cut finish");
		// Replay and cut are skipped before play resumes and the camera returns, so the match
		// resumes from the live view.
		MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.Cut_Finish, null);
		MatchReplayer.Instance.Skip();
		CutManager.Instance.Skip();
		MatchManager.Instance.SwitchStatus(MatchStatus.Playing);
		MatchCameraManager.Instance.EndReplay();
		MatchCameraManager.Instance.GoMatch();
		NewGuideMgr.instance.SetGuideActive (true);
	}

	void onEvaluation(m_evaluation_event_toc get)
	{
		Debuger.Log("onEvaluation");
		var data = new MatchEventData();
		data.val0 = get.player_id;
		data.val1 = get.event_result;
		MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.ActTip, data);
	}

	void onAIManaged(m_aimanaged_toc get)
	{
		// AI-managed changes are ignored outside Playing.
		if (MatchManager.Instance.currentStatus != MatchStatus.Playing)
			return;
		mGameData.IsAIManaged = get.yes;
		MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.AIManaged, null);
	}

	void onSystemBoardcast(m_system_broadcast_toc arg)
	{
		mMatchData.broadcastList.Add(arg.content);
		mUIMgr.OpenUI<UISystemNotice>();
	}

	public void SkipCut()
	{
		// Nothing is sent before any cutscene has arrived; SkipGoal, by contrast, always sends
		// type 1 without needing a stored cutscene.
		if (CurCutscene == null)
		{
			return;
		}
		m_finish_cutscenes_tos send = new m_finish_cutscenes_tos();
		send.type = CurCutscene.type;
		netMgr.Send(((int)MessageType.M_FINISH_CUT), send);
	}

	public void SkipGoal()
	{
		m_finish_cutscenes_tos send = new m_finish_cutscenes_tos();
		send.type = 1;
		netMgr.Send(((int)MessageType.M_FINISH_CUT), send);
	}

	void KickedOut(m_kicked_out_toc get)
	{
		MatchManager.Instance.QuitMatch();

		var tip = "离开比赛时间过长，被踢出本场比赛。";
		UIMessageBox.ShowBox(tip, "挂机提醒", null, null, true);
		Singleton<UIManager>.Instance.CloseUI<UINewGuide>();
	}
		
	#endregion

	/// <summary>
	/// Login1Msg comes from the last successful Login_1; Login1Error holds the last error reply
	/// from any HTTP request here.
	/// </summary>
	RetLoginMsg Login1Msg;
	RetErrorMsg Login1Error;
	bool ContinueLogin2;
	#region 游戏中心
	protected void InitGameCenter()
	{
		netMgr.RegHandler<m_view_role_list_toc>(((int)MessageType.M_VIEW_ROLE_LIST), OnViewRoleListToc);
		netMgr.RegHandler<m_view_role_statistic_toc>(((int)MessageType.M_VIEW_ROLE_STATISTIC), OnViewRoleStatisticToc);
	}

	/// <summary>
	/// The latest role list, replaced by each reply whether it comes over the socket or over HTTP.
	/// </summary>
	public m_view_role_list_toc m_viewRoleList;
	void OnViewRoleListToc(m_view_role_list_toc get)
	{
		Debuger.Log("onLoginToc", LogColor.cyan);

		m_viewRoleList = get;
	}
	public m_view_role_statistic_toc m_viewRoleStatistic;
	void OnViewRoleStatisticToc(m_view_role_statistic_toc get)
	{
		m_viewRoleStatistic = get;
	}

	public void RequestInitGameCenter()
	{
		// Requests the role list through the /msg form; _InitGameCenter stores the reply and
		// refreshes the role center.
		var c = ((int)MessageType.M_VIEW_ROLE_LIST).ToString();
		var a = Singleton<PlayerSetting>.instance.Account;
		var version = GlobalCfg.globalcfg.SearchForChildByTag ("version");
		var req = GlobalCfg.ServerIP + ":" + GlobalCfg.ServerPORT + LOGIN0;
		var form = new WWWForm ();
		form.AddField ("c", c);
		form.AddField ("a", a);

		Debuger.Log("RequestInitGameCenter");
		if (initGameCenter != null) {
			GameCenter.instance.StopCoroutine(initGameCenter);
		}
		initGameCenter = _InitGameCenter(req, form);
		GameCenter.instance.StartCoroutine(initGameCenter);
	}

	IEnumerator initGameCenter;
	IEnumerator _InitGameCenter(string req, WWWForm form)
	{
		var www = new WWW(req, form);
		Debuger.Log(req);
		yield return www;

		Debuger.Log("_InitGameCenter returned");

		if (!string.IsNullOrEmpty(www.error)) {
			Singleton<UIManager>.instance.ShowTip("请求错误：" + www.error);
			yield break;
		}


		int cmd;
		byte[] body;
		NetUtil.ParseHeader(www.bytes, out cmd, out body);

		var ms = new MemoryStream(body);
		if (cmd == ((int)ERROR_TYPE.MSG_ERROR)) {
			Login1Error = Serializer.Deserialize<RetErrorMsg> (ms);
			Debuger.Log ("login1 errcode=" + Login1Error.RetCode);
			Singleton<UIManager>.instance.ShowTip("login1 errcode=" + Login1Error.RetCode);
		} else if (cmd == ((int)MessageType.M_VIEW_ROLE_LIST)) {
			m_view_role_list_toc msg_toc = Serializer.Deserialize<m_view_role_list_toc> (ms);
			Debuger.Log ("login1 success.");
			OnViewRoleListToc(msg_toc);

			// The role center must be the open main UI here, since GetMain's result is used
			// directly.
			Singleton<UIManager>.Instance.GetMain<UIRoleCenter>().InfoUpdate(MsgType.ViewRoleList);
		}
	}

	public void RequestViewRoleStatistic(UInt64 roleId)
	{
		var c = ((int)MessageType.M_VIEW_ROLE_STATISTIC).ToString();
		var a = Singleton<PlayerSetting>.instance.Account;
		var roleidStr = roleId.ToString();
		var version = GlobalCfg.globalcfg.SearchForChildByTag ("version");
		var req = GlobalCfg.ServerIP + ":" + GlobalCfg.ServerPORT + LOGIN0;
		var form = new WWWForm ();
		form.AddField ("c", c);
		form.AddField ("a", a);
		form.AddField ("roleid", roleidStr);
		Debuger.Log("RequestInitGameCenter");
		// This coroutine is not kept in a field, so overlapping requests all run and each reply
		// refreshes the view.
		GameCenter.instance.StartCoroutine(_ViewRoleStatistic(req, form));
	}

	IEnumerator _ViewRoleStatistic(string req, WWWForm form)
	{
		var www = new WWW(req, form);
		Debuger.Log(req);
		yield return www;

		Debuger.Log("_InitGameCenter returned");

		if (!string.IsNullOrEmpty(www.error)) {
			Singleton<UIManager>.instance.ShowTip("请求错误：" + www.error);
			yield break;
		}


		int cmd;
		byte[] body;
		NetUtil.ParseHeader(www.bytes, out cmd, out body);

		var ms = new MemoryStream(body);
		if (cmd == ((int)ERROR_TYPE.MSG_ERROR)) {
			Login1Error = Serializer.Deserialize<RetErrorMsg> (ms);
			Debuger.Log ("login1 errcode=" + Login1Error.RetCode);
			Singleton<UIManager>.instance.ShowTip("login1 errcode=" + Login1Error.RetCode);
		} else if (cmd == ((int)MessageType.M_VIEW_ROLE_STATISTIC)) {
			m_view_role_statistic_toc msg_toc = Serializer.Deserialize<m_view_role_statistic_toc> (ms);
			Debuger.Log ("login1 success.");
			OnViewRoleStatisticToc (msg_toc);

			Singleton<UIManager>.Instance.GetMain<UIRoleCenter>().InfoUpdate(MsgType.ViewRoleStatistic);
		}
	}
	#endregion

	#region PING
	/// <summary>
	/// Seconds of wall-clock gap that LostCheck treats as a long sleep.
	/// </summary>
	int SleepWaitTime = 600;
	float LastPingTime;
	int LoseCnt = 0;
	string MD5Key = "SIGN_KEY_PLACEHOLDER";
	string LOGIN0 = "/msg";
	string LOGIN1 = "/login";
	//ping
	float NET_TIMEOUT = 15;
	/// <summary>
	/// The ping loop gives up after six failed checks in a row, since it tests LoseCnt &gt; 5.
	/// </summary>
	int MaxLoseCnt = 5;
	/// <summary>
	/// Timestamps are scaled by 10000 to keep sub-millisecond precision in an int.
	/// </summary>
	int PING_RATE = 10000;
	IEnumerator PingLoop; // the running loop, stopped by a new StartPing or by StopPing
	/// <summary>
	/// Holds the last 10 ping samples, which are averaged into ServerPing.
	/// </summary>
	private RingBuffer<int> PingBuffer = new RingBuffer<int>(10);

	protected void InitSystem()
	{
		netMgr.RegHandler<m_server_ping_toc>(((int)MessageType.M_PING), onServerPing);
	}

	public void StartPing()
	{
		// Stopping first keeps only one loop running; resetting LastPingTime keeps the first check
		// from failing on a stale time.
		StopPing();
		LastPingTime = Time.realtimeSinceStartup;
		PingLoop = ServerPingLoop();
		GameCenter.instance.StartCoroutine(PingLoop);
	}

	public void StopPing()
	{
		if (PingLoop != null)
			GameCenter.instance.StopCoroutine(PingLoop);
	}

	IEnumerator ServerPingLoop()
	{
		// The first ping waits 0.2 s after login; after that, one ping and one check follow every
		// 0.2 s until the client is back at login.
		yield return new WaitForSeconds(0.2f);
		while (true)
		{
			if (Singleton<GameData>.instance.CurrentState == GameState.Login)
			{
				yield break;
			}
			SendServerPing();
			// A check fails when the socket is down or no ping reply has arrived for 15 s. Each
			// failure shows a tip; checks are 0.2 s apart, so the box appears at the sixth
			// failure, about 1 s after the first.
			if (CheckNetConnection())
			{
				LoseCnt = 0;
			}
			else
			{
				++LoseCnt;
				mUIMgr.ShowTip("连接已断开");
				if (LoseCnt > MaxLoseCnt)
				{
					// Both buttons quit the match.
					UIMessageBox.ShowBox("与游戏服务器断开连接", "断线通知", LoseConnectionHandle, LoseConnectionHandle, true);
					yield break;
				}
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	void LoseConnectionHandle()
	{
		MatchManager.Instance.QuitMatch();
	}

	bool CheckNetConnection()
	{
		if (!netMgr.IsConnected)
		{
			return false;
		}
		var deltaTime = Time.realtimeSinceStartup - LastPingTime;

		if (deltaTime < NET_TIMEOUT)
		{
			return true;
		}

		return false;
	}

	void SendServerPing()
	{
		m_server_ping_tos send = new m_server_ping_tos();
		// Example: at 12.34567 s this sends 123456 after truncation; the value fits an int until
		// about 214748 s since startup.
		send.server_ping = (int)(Time.realtimeSinceStartup * PING_RATE);
		netMgr.Send(((int)MessageType.M_PING), send);
	}

	void onServerPing(m_server_ping_toc get)
	{
		LastPingTime = Time.realtimeSinceStartup;
		// Half the round trip in seconds. Example: sent at 10.0 s (100000) and answered at 10.1 s
		// gives (101000 - 100000) / 10000 / 2 = 0.05 s, stored as 50 ms.
		var deltaTime = (Time.realtimeSinceStartup * PING_RATE - get.server_ping) / PING_RATE / 2f;
		var ms = (int)(deltaTime * 1000);
		PingBuffer.Add(ms);
		mGameData.ServerPing = NetUtil.GetAverage(PingBuffer.GetList());
	}
	#endregion
}
