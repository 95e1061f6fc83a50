/*
 * Switches the game between the login UI and the match scene. GoMatch loads the scene for the
 * current mode in a coroutine, showing progress, then sets the field size and match camera from
 * scene config and finishes in MatchSceneInit, which calls onEnterMatchOK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneMgr : Singleton<SceneMgr>
{
    public const string MATCH = "zuqiu";
    public const string MATCH1 = "match001";

    public AsyncOperation LoadState;
    public Action onEnterMatchOK = null;

    public void GoLogin()
    {
        Singleton<UIManager>.instance.OpenMain(MainUIState.LOGIN);
        Singleton<GameData>.instance.CurrentState = GameState.Login;
        AudioManager.Instance.PlaySoundBack("Music_menu", 1f);
    }

    public void GoMatch()
    {
        // Already in the right scene: skip loading and only rerun match setup.
        if (SceneManager.GetActiveScene().name == CurScene)
        {
            MatchSceneInit();
            return;
        }
        GameCenter.instance.StartCoroutine(EnterMatch());
        AudioManager.Instance.PlaySoundBack("Ambience_street", 1f);
    }

    IEnumerator EnterMatch()
    {
        // In bundle mode this loads the scene's bundle first, so the scene can then be loaded by
        // name.
        Singleton<ResMgr>.instance.LoadSceneData(CurScene);
        Singleton<UIManager>.instance.MsgUI.ShowLoading("加载场景数据中...");
        yield return null;
        //这里是在读取场景  
        LoadState = SceneManager.LoadSceneAsync(CurScene);

        while (!LoadState.isDone)
        {
            // Progress 0.45 shows as 45%.
            Singleton<UIManager>.instance.MsgUI.ShowLoading("场景加载中" + (int)(LoadState.progress * 100) + "%");
            yield return null;
        }

        PreloadAsset();
        yield return null;
        var scenecfg = GameCfg.GameConfig.camera.GetSceneCfg(CurScene);
        MatchUtil.FieldSize = scenecfg.GetSceneF2("size");
        Singleton<Game.MatchCameraManager>.Instance.InitMatch();

        Singleton<UIManager>.Instance.MsgUI.HideLoading();
        MatchSceneInit();
    }

    private void PreloadAsset()
    {
        AudioManager.Instance.PreloadAudio("Ambience_street", "Ambience_sea");
    }

    void MatchSceneInit()
    {
        if (GameCenter.instance.gameObject.GetComponent<Game.GameStarter>() == null)
        {
            GameCenter.instance.gameObject.AddComponent<Game.GameStarter>();
        }
        Singleton<GameData>.instance.CurrentState = GameState.Match;
        // Invoked without a null check, so it must be assigned before GoMatch.
        onEnterMatchOK();
    }

    public string CurScene
    {
        get
        {
            // Free 3v3 and 4v4 modes use the zuqiu scene; every other mode uses match001.
            if (MatchData.CurrentMode == message.GameMode.Free3v3 || MatchData.CurrentMode == message.GameMode.Free4v4)
                return MATCH;
            else
                return MATCH1;
        }
    }
}
