/*
 * Boots the game as a Unity component and stays alive as its per-frame driver. Awake publishes the
 * static instance, starts analytics and the agent SDK, finds the UI root and removes the loading
 * UI. It then initialises resources, config, game module, UI and scene UI in that order, adds the
 * match pool and audio components, and enters login. Update handles the Escape key and ticks
 * GameModule each frame. Quit and pause events are forwarded to the network managers, GameModule
 * and, for agent builds, the SDK.
 */
using UnityEngine;
using TsiU;

public class GameCenter : MonoBehaviour
{
    public static GameCenter instance;

    void Awake()
    {
        instance = this;
        Debuger.Log("进入主游戏");
        // SDK setup runs before the UI root lookup and the manager initialisation that follows.
        InitSDK();
        //找到UI根节点
        Singleton<UIManager>.Instance.UIRoot = GameObject.Find("UI Root").transform.FindChild("Camera/Anchor").gameObject;
        //删除loadingUI
        DestroyImmediate(Singleton<UIManager>.Instance.UIRoot.transform.Find("LoadingUI").gameObject);
        Singleton<ResMgr>.Instance.Init();
        // Config data is loaded after ResMgr.Init and before GameModule and the UI managers
        // initialise.
        GameCfg.GameConfig.Load(); //加载配置数据
        Singleton<GameModule>.Instance.Init();
        Singleton<UIManager>.Instance.Init();
		Singleton<SceneUIManager>.Instance.Init();
		gameObject.AddComponent<MatchPool>();
		gameObject.AddComponent<AudioManager>();
        Singleton<SceneMgr>.Instance.GoLogin();

        QualitySettings.SetQualityLevel(1);
        Application.targetFrameRate = 30;
    }


    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // The platform exit dialog is used only in agent builds whose SDK reports support for
            // it; every other case quits the application directly.
            if (GlobalCfg.IsAgent && FNSdkCallbackUnity.Instance.IsSupportFunction(FNSdkSupportFunction.FUNC_showPlatformExitDialog))
            {
                FNSdk.Instance().ShowExitDialog();
            }
            else
            {
                Application.Quit();
            }
        }
        // GameModule is ticked every frame, whether or not Escape was pressed.
        Singleton<GameModule>.Instance.Update();
    }

    void OnApplicationQuit()
    {
		TSingleton<Game.NetManager>.instance.Destory();
		TSingleton<NetReqGWLoginManager>.instance.Destory();

        if (GlobalCfg.IsAgent)
        {
            FNSdk.Instance().ReleaseSDKAndExitApp();
        }
    }

    void OnApplicationPause(bool paused)
    {
		TSingleton<NetReqGWLoginManager>.instance.SetPauseApp(paused);
        Singleton<GameModule>.Instance.OnApplicationPause(paused);
    }

    private void InitSDK()
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "嘻哈足球");

        Umeng.Analytics.SetLogEnabled(false);

        if (GlobalCfg.IsAgent)
        {
            // The callback component sits on this same GameObject, whose name is then given to the
            // SDK as its Android callback target.
            gameObject.AddComponent<FNSdkCallbackUnity>();

            FNSdk.Instance().SetDebug("false");

            FNSdk.Instance().SetAndroidCallbackUnityObjectName(gameObject.name);

            FNSdk.Instance().InitSupportFuncCallBackUnity();

            FNSdk.Instance().HideFloatBar();
        }
    }
}
