/*
 * Keeps one instance per screen type and shows it under UIRoot. Main screens live in mainDict with
 * a single current one: OpenMain hides or destroys the previous screen, then creates or reuses the
 * screen for the given state. Pop-ups live in popdict and are opened, hidden, closed and fetched
 * by type. Both kinds are built by CreateUI, which instantiates the prefab at ui/ plus the
 * lower-cased type name and adds the component. ShowUI then activates the instance, re-parents it,
 * resets its position and scale, and opens it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    public GameObject UIRoot;
    public UIMsg MsgUI;
    public BaseUI curMainUI { get; private set; }
    /// <summary>
    /// Both dictionaries are keyed by the type's full name from ToString, so each type has at most
    /// one cached instance.
    /// </summary>
    private Dictionary<string, BaseUI> mainDict = new Dictionary<string, BaseUI>();

    private Dictionary<string, BaseUI> popdict = new Dictionary<string, BaseUI>();

    public void Init()
    {
        this.MsgUI = this.CreateUI<UIMsg>();
        this.ShowUI(this.MsgUI);
    }
    public void OpenMain(MainUIState state)
    {
        if (this.curMainUI != null)
        {
            // A screen flagged IsDestroy is destroyed and removed from the cache, so the next
            // OpenMain for it builds a fresh copy. Otherwise the screen is only deactivated and
            // later reused.
            if (this.curMainUI.IsDestroy)
            {
                UnityEngine.Object.Destroy(this.curMainUI.gameObject);
                this.mainDict.Remove(this.curMainUI.GetType().ToString());
            }
            else
            {
                this.curMainUI.gameObject.SetActive(false);
            }
        }
        if (state == MainUIState.LOGIN)
        {
            this.curMainUI = this.CreateMainUI<UILogin>();
        }
        else if (state == MainUIState.MATCH)
        {
            this.curMainUI = this.CreateMainUI<UIMatch>();
        }
        else if (state == MainUIState.MATCH_END)
        {
            this.curMainUI = this.CreateMainUI<UIMatchEnd>();
        }
        else if (state == MainUIState.USER_CENTER)
        {
            this.curMainUI = this.CreateMainUI<UIRoleCenter>();
        }
        // If state matches none of the branches, curMainUI still refers to the previous screen,
        // which is then shown again.
        this.ShowUI(this.curMainUI);
    }
    public T GetMain<T>() where T : BaseUI
    {
        return this.curMainUI as T;
    }
    private T CreateMainUI<T>() where T : BaseUI
    {
        string key = typeof(T).ToString();
        if (!this.mainDict.ContainsKey(key))
        {
            this.mainDict[key] = this.CreateUI<T>();
        }
        return this.mainDict[key] as T;
    }
    public void OpenUI<T>() where T : BaseUI
    {
        T ui = this.CreatePopUI<T>();
        this.ShowUI(ui);
    }
    public void CloseUI<T>()
    {
        string key = typeof(T).ToString();
        if (!this.popdict.ContainsKey(key))
        {
            return;
        }
        BaseUI baseUI = this.popdict[key];
        if (baseUI != null)
        {
            if (baseUI.IsDestroy)
            {
                UnityEngine.Object.Destroy(baseUI.gameObject);
                this.popdict.Remove(key);
            }
            else
            {
                baseUI.gameObject.SetActive(false);
            }
        }
    }
    public void HideUI<T>()
    {
        string key = typeof(T).ToString();
        if (!this.popdict.ContainsKey(key))
        {
            return;
        }
        BaseUI baseUI = this.popdict[key];
        if (baseUI == null)
        {
            return;
        }
        baseUI.gameObject.SetActive(false);
    }
    public T GetUI<T>() where T : BaseUI
    {
        string key = typeof(T).ToString();
        if (this.popdict.ContainsKey(key))
        {
            return this.popdict[key] as T;
        }
        return null;
    }
    private T CreatePopUI<T>() where T : BaseUI
    {
        string key = typeof(T).ToString();
        if (!this.popdict.ContainsKey(key))
        {
            this.popdict[key] = this.CreateUI<T>();
        }
        return this.popdict[key] as T;
    }
    public void ShowTip(string msg)
    {
        this.MsgUI.ShowTip(msg);
    }
    private void ShowUI(BaseUI ui)
    {
        ui.gameObject.SetActive(true);
        ui.transform.parent = this.UIRoot.transform;
        ui.transform.localPosition = Vector3.zero;
        ui.transform.localScale = Vector3.one;
        ui.Open();
    }
    private T CreateUI<T>() where T : BaseUI
    {
        Type typeFromHandle = typeof(T);
        // For UILogin the prefab path is ui/uilogin. For a type inside a namespace, the namespace
        // becomes part of the path.
        string text = typeFromHandle.ToString().ToLower();
        GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<ResMgr>.Instance.GetObj("ui/" + text, true)) as GameObject;
        return gameObject.AddComponent<T>();
    }
}
