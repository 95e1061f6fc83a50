/*
 * Parses the settings text asset into a SecurityElement tree with Mono's SecurityParser and copies
 * seven child tags' text into static fields; the static constructor runs on first use of the
 * class, and a missing tag or an unparsable number or bool makes that use throw.
 */
using System.Security;
using UnityEngine;

/// <summary>
/// The client's settings, read once from the settings file "globalcfg" in Resources.
/// </summary>
public static class GlobalCfg
{
    public static SecurityElement globalcfg;
    public static string ServerIP;
    public static int ServerPORT;
    public static string AgentID;
    public static string Version;
    public static bool IsAgent;
    public static bool useBundle;
    public static bool useSendSever;

    static GlobalCfg()
    {
        TextAsset asset = Resources.Load("globalcfg") as TextAsset;
        Mono.Xml.SecurityParser parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(asset.text);
        globalcfg = parser.ToXml();
        ServerIP = Get("ServerIP");
        ServerPORT = int.Parse(Get("ServerPORT"));
        AgentID = Get("AgentID");
        Version = Get("version");
        // bool.Parse accepts only "true" or "false", case-insensitive.
        IsAgent = bool.Parse(Get("IsAgent"));
        useBundle = bool.Parse(Get("useBundle"));
        useSendSever = bool.Parse(Get("useSendSever"));
    }

    /// <summary>
    /// Searches only the root's direct children by tag.
    /// </summary>
    private static string Get(string tag)
    {
        return globalcfg.SearchForChildByTag(tag).Text;
    }
}
