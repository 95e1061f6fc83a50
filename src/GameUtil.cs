/*
 * Static helpers for hashing, login redirection, device-info form fields, text and number
 * formatting, and two coroutines that animate a label number or a slider value toward a target
 * over a fixed time.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System;
using SimpleJson;
using System.Text;

public class GameUtil
{
    //加密
    public static string EnycptData(byte[] input)
    {
        // Returns the MD5 digest as 32 lowercase hex characters, two per byte from format x2.
        MD5 md5 = MD5.Create();
        // Get the hashed string.
        byte[] hash = md5.ComputeHash(input);
        StringBuilder sb = new StringBuilder();
        foreach (var item in hash)
        {
            sb.Append(item.ToString("x2"));
        }
        return sb.ToString();
    }

    public static void ForceToLogin(string ip)
    {
        // Replaces the login data with a fresh object holding only the address and an empty key,
        // then starts matching and connecting.
        Singleton<GameModule>.Instance.login2Data = new JsonObject();
        Singleton<GameModule>.Instance.login2Data["Address"] = ip;
        Singleton<GameModule>.Instance.login2Data["Key"] = string.Empty;
        Singleton<GameModule>.Instance.GoMatchAndConnect();
    }

    public static void AddSystemInfo(WWWForm form)
    {
        form.AddField("device", SystemInfo.deviceUniqueIdentifier);
        form.AddField("platform_id", GlobalCfg.AgentID);
        form.AddField("version", GlobalCfg.Version);
        form.AddField("system_version", Uri.EscapeDataString(Application.platform.ToString()));
        form.AddField("system_version_number", Uri.EscapeDataString(SystemInfo.operatingSystem));
        form.AddField("device_name", Uri.EscapeDataString(SystemInfo.deviceModel));
        form.AddField("resolution", Uri.EscapeDataString((Screen.width + "x" + Screen.height).ToString()));
        form.AddField("operators", Uri.EscapeDataString("中国联通"));
        // Any state other than carrier data, including no connection, is reported as wifi.
        string result = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ? "3G" : "wifi";
        form.AddField("network", Uri.EscapeDataString(result));
    }

    public static string ProcessNewLine(string text)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0, imax = text.Length; i < imax; ++i)
        {
            char ch = text[i];

            // Only a backslash followed by n becomes a newline; both characters are consumed, and
            // a backslash at the end or before another letter is copied unchanged.
            if (text[i] == '\\' && i < imax - 1 && text[i + 1] == 'n')
            {
                ch = '\n';
                ++i;
            }

            sb.Append(ch);
        }
        return sb.ToString();
    }

    public static string NumberProcess(long number, string spliter = ",")
    {
        //格式化数字
        string strNum = number.ToString();
        if (strNum.Length > 3)
        {
            // n is the number of separators; each insertion shifts later positions by one, which
            // the i - 1 term accounts for. For 1234567: n = 2, inserting at 4 gives 1234,567, then
            // at 8 - 6 - 1 = 1 gives 1,234,567.
            int n = (strNum.Length - 1) / 3;
            for (int i = 1; i <= n; i++)
            {
                int index = strNum.Length - 3 * i - (i - 1);
                strNum = strNum.Insert(index, spliter);
            }
        }
        return strNum;
    }

    public static IEnumerator RollNumLableAnimation(
    UILabel label, int from, int to,
    string stateStr = "", string endStr = "",
    Action onOver = null, float allTime = 1.7f)
    {
        float time = allTime;
        // Linear speed per second: 0 to 170 over 1.7 seconds adds 100 per second. The loop ends
        // once summed frame times reach allTime, then the label shows exactly to; Math.Abs keeps
        // the sign from being displayed.
        float offset = (to - from) / time;
        float cur = from;
        while (time > 0)
        {
            cur += offset * Time.deltaTime;
            label.text = stateStr + NumberProcess(Math.Abs((int)cur)) + endStr;
            yield return new WaitForEndOfFrame();
            time -= Time.deltaTime;
        }
        label.text = stateStr + NumberProcess(Math.Abs(to)) + endStr;

        if (onOver != null) onOver();
    }

    public static IEnumerator RollSliderAnimation(
        UISlider slider, float addValue,
        float sliderValue, float sliderMaxValue,
        Action onOver = null, float m_time = 1.7f)
    {
        float time = m_time;
        float offset = addValue / time;
        float m_current = sliderValue;
        while (time > 0)
        {
            m_current += offset * Time.deltaTime;
            slider.value = m_current / sliderMaxValue;
            yield return new WaitForEndOfFrame();
            // The sound plays on every frame of the animation.
            AudioManager.Instance.PlaySoundOnce("ui_exp", 1f);
            time -= Time.deltaTime;
        }
        slider.value = (sliderValue + addValue) / sliderMaxValue;

        if (onOver != null) onOver();
    }

}
