/*
 * Loads assets by path, from asset bundles when GlobalCfg.useBundle is set or from Resources
 * otherwise, caching each result under its lowercase name. In bundle mode Init must run first,
 * since GetObj reads dependencies from the manifest it loads. Instances go through MatchPool,
 * keyed by the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ResMgr : Singleton<ResMgr>
{
    AssetBundleManifest mainmf = null;
    Dictionary<string, UnityEngine.Object> caches = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// 执行游戏初始化  在程序启动时调用  加载包含依赖信息的主包
    /// </summary>
    public void Init()
    {
        if (!GlobalCfg.useBundle)
            return;

        string path = getBundlePath("gameassets");
        AssetBundle ab = AssetBundle.LoadFromFile(path);
        foreach (var item in ab.GetAllAssetNames())
        {
            Debug.Log("n:" + item);
        }
        mainmf = ab.LoadAsset("assetbundlemanifest") as AssetBundleManifest;
    }

    public UnityEngine.Object GetObj(string fname, bool isAsset = true)
    {
        fname = fname.ToLower();
        // A hit returns the cached object, even a cached null, so each name and bundle is loaded
        // at most once.
        if (caches.ContainsKey(fname))
            return caches[fname];

        if (GlobalCfg.useBundle)
        {
            fname = fname.ToLower();
            // Dependency bundles load first through recursion, so shared assets are ready before
            // this bundle's asset is read.
            string[] deps = mainmf.GetAllDependencies(fname);
            foreach (var item in deps)
            {
                GetObj(item, true);
            }
            string path = getBundlePath(fname);
            if (path == null)
            {
                return null;
            }
            AssetBundle ab = AssetBundle.LoadFromFile(path);
            if (isAsset)
            {
                string aname = Path.GetFileNameWithoutExtension(fname);
                caches[fname] = ab.LoadAsset(aname);
                return caches[fname];
            }
            else
            {
                // isAsset false only loads the bundle, as for scene data, and caches null.
                caches[fname] = null;
                return null;
            }
        }
        else
        {
            // In Resources mode, isAsset false loads and caches nothing.
            if (isAsset)
            {
                caches[fname] = Resources.Load(fname);
                return caches[fname];
            }
            return null;
        }


    }

    public void RecycleObjInstance(GameObject obj)
    {
        MatchPool.Instance.RecycleObj(obj);
    }

    public GameObject GetObjInstance(string fname, float lifetime)
    {
        return MatchPool.Instance.CreateObj(fname,
            GetObj(fname) as GameObject, lifetime);
    }

    public void LoadSceneData(string fname)
    {
        if (GlobalCfg.useBundle)
        {
            GetObj(fname, false);
        }
    }

    public void PreloadAsset(params string[] fnamelist)
    {
        foreach (var item in fnamelist)
        {
            GetObj(item);
        }
    }

    /// <summary>
    /// Looks the bundle up under gameassets/ in the common group's file list and returns null if it
    /// is unlisted. A copy in the persistent vercache folder is preferred unless the packaged copy,
    /// whose name ends with the hash from ChangeFileHash, was written more recently.
    /// </summary>
    private string getBundlePath(string fname)
    {
        fname = fname.ToLower();
        string key = "gameassets/" + fname;
        Dictionary<string, LocalVersion.ResInfo> bundles = ResmgrNative.Instance.verLocal.groups["common"].listfiles;
        if (!bundles.ContainsKey(key))
            return null;

        LocalVersion.ResInfo res = bundles[key];
        string hash = res.ChangeFileHash(res.hash);
        string path1 = Application.persistentDataPath + "/vercache/" + platform.platformString + "/common/gameassets/" + fname;
        string path0 = Application.dataPath + "!assets/" + platform.platformString + "/common/gameassets/" + fname + hash;

        if (File.Exists(path1))
        {
            if (!File.Exists(path0))
                return path1;
            else
            {
                System.DateTime t0 = System.IO.File.GetLastWriteTime(path1);
                System.DateTime t1 = System.IO.File.GetLastWriteTime(path0);
                if (t1 > t0)
                    return path0;
                else
                    return path1;
            }
        }
        else
        {
            return path0;
        }
    }
}
