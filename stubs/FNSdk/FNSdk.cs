// Stand-in for the publisher's sign-in SDK (not the SDK): a sign-in service is not rebuilt here.
// Login answers at once with the name, uid and ext of its own settings file fnsdk.cfg; it makes no
// key and passes no check of the game server's. The other calls only write what they were asked.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum FNSdkSupportFunction
{
    FUNC_showPlatformExitDialog,
}

public class FNSdk
{
    private static FNSdk instance;

    public static FNSdk Instance()
    {
        if (instance == null)
        {
            instance = new FNSdk();
        }
        return instance;
    }

    /// <summary>
    /// The settings file beside the program: one "key=value" a line.
    /// </summary>
    private static Dictionary<string, string> Settings()
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        string path = Path.Combine(System.AppContext.BaseDirectory, "fnsdk.cfg");
        foreach (string line in File.ReadAllLines(path))
        {
            int i = line.IndexOf('=');
            if (i > 0)
            {
                settings[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
        }
        return settings;
    }

    public void Login()
    {
        Dictionary<string, string> s = Settings();
        FNSdkCallbackUnity.Instance.Post("LoginComplete", "name=" + s["name"] + "@uid=" + s["uid"] + "@ext=" + s["ext"]);
    }

    public void SwitchUser()
    {
        FNSdkCallbackUnity.Instance.Post("LoginOutSuccess", "");
    }

    private void Write(string what)
    {
        Debug.Log("[FNSdk] " + what);
    }

    public void SetDebug(string debug) { Write("SetDebug " + debug); }
    public void SetAndroidCallbackUnityObjectName(string name) { Write("SetAndroidCallbackUnityObjectName " + name); }
    public void InitSupportFuncCallBackUnity() { Write("InitSupportFuncCallBackUnity"); }
    public void HideFloatBar() { Write("HideFloatBar"); }
    public void ShowExitDialog() { Write("ShowExitDialog"); }
    public void ReleaseSDKAndExitApp() { Write("ReleaseSDKAndExitApp"); }
    public void LogLoginFinish(string uid) { Write("LogLoginFinish " + uid); }
    public void LogSelectServer(string level, string agentId, string serverId) { Write("LogSelectServer " + level + " " + agentId + " " + serverId); }
    public void LogEnterGame(string roleId, string roleName, string level, string serverId, string serverName) { Write("LogEnterGame " + roleId + " " + roleName + " " + level + " " + serverId + " " + serverName); }
    public void LogCreateRole(string roleId, string roleName, string serverId, string serverName) { Write("LogCreateRole " + roleId + " " + roleName + " " + serverId + " " + serverName); }
    public void LogRoleLevel(string level, string serverId) { Write("LogRoleLevel " + level + " " + serverId); }
}
