/*
 * Persists nickname, account, password and a new-guide step in PlayerPrefs behind cached
 * properties. Each setter writes its key, saves PlayerPrefs at once and then updates the cache.
 * The string getters read storage only while their cache still holds its unset value: null for the
 * nickname, empty for account and password. NewGuideId instead reads storage on every get.
 */
using UnityEngine;

public class PlayerSetting : Singleton<PlayerSetting>
{
    private const string NICKNAME = "NickName";
    private const string ACCOUNT = "Account";
    private const string PWD = "pdw";
    private const string NEWGUIDEID = "NewGuideId";
    private string _nickname;
    private string _account = string.Empty;
    private string _pwd = string.Empty;
    private int _newguideid;
    

    public string NickName
    {
        get
        {
            if (_nickname == null && PlayerPrefs.HasKey(NICKNAME))
            {
                _nickname = PlayerPrefs.GetString(NICKNAME);
            }
            return _nickname;
        }
        set
        {
            PlayerPrefs.SetString(NICKNAME, value);
            PlayerPrefs.Save();
            _nickname = value;
        }
    }

    public string Account
    {
        get
        {
            // An empty string marks an unloaded cache, so a stored empty account is re-read on
            // each get.
            if (_account == string.Empty && PlayerPrefs.HasKey(ACCOUNT))
            {
                _account = PlayerPrefs.GetString(ACCOUNT);
            }
            return _account;
        }
        set
        {
            PlayerPrefs.SetString(ACCOUNT, value);
            PlayerPrefs.Save();
            _account = value;
        }
    }

    public string Pwd
    {
        get
        {
            if (_pwd == string.Empty && PlayerPrefs.HasKey(PWD))
            {
                _pwd = PlayerPrefs.GetString(PWD);
            }
            return _pwd;
        }
        set
        {
            PlayerPrefs.SetString(PWD, value);
            PlayerPrefs.Save();
            _pwd = value;
        }
    }


    /// <summary>
    /// 新手技巧引导
    /// </summary>
    public int NewGuideId
    {
        get
        {
            if (PlayerPrefs.HasKey(NEWGUIDEID))
            {
                _newguideid = PlayerPrefs.GetInt(NEWGUIDEID);
            }
            else
            {
                // The first read writes 0 without calling Save and returns the field's default of
                // 0.
                PlayerPrefs.SetInt(NEWGUIDEID, 0);
            }
            return _newguideid;
        }
        set
        {
            PlayerPrefs.SetInt(NEWGUIDEID, value);
            PlayerPrefs.Save();
            _newguideid = value;
        }
    }
}
