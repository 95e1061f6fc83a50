// Stand-in for the resource-version manager (not the real one): there are no engine bundles here,
// so it knows no files; the client reads only Resources while useBundle is off.
using System;
using System.Collections.Generic;

public class platform
{
    public static string platformString = "linux";
}

public class LocalVersion
{
    public class ResInfo
    {
        public string FileName;
        public string hash;

        public string ChangeFileHash(string h)
        {
            return h;
        }

        public void BeginLoadBytes(Action<byte[], string> onLoad)
        {
            onLoad(null, "no bundle: " + FileName);
        }
    }

    public class ResGroup
    {
        public Dictionary<string, ResInfo> listfiles = new Dictionary<string, ResInfo>();
    }

    public Dictionary<string, ResGroup> groups = new Dictionary<string, ResGroup> { { "common", new ResGroup() } };

    public List<ResInfo> GetResInfoList(string group)
    {
        return new List<ResInfo>();
    }
}

public class ResmgrNative
{
    public static ResmgrNative Instance = new ResmgrNative();
    public LocalVersion verLocal = new LocalVersion();
    public List<string> taskState = new List<string>();
}
