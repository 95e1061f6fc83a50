/*
 * Holds notice entries, each an integer id with three string attributes, indexed by id for
 * GetByID, which returns null for an unknown id. Parse(XmlNode) reads the given node's child
 * elements into both the list and the dictionary, while the parameterless Parse moves an
 * XmlSerializer-filled list into the dictionary and then drops the list.
 */
using UnityEngine;
using System.Xml;
using System;

using System.Collections.Generic;
using System.Xml.Serialization;
/// <summary>
/// 游戏通知配置
/// </summary>
[XmlRoot("info")]
public class NoticeConfig : BaseConfig
{   
    [XmlArray("notices")]
    public List<NoticeInfo> noticeList = new List<NoticeInfo>();
    [XmlIgnore]
    public Dictionary<int, NoticeInfo> noticeDic = new Dictionary<int, NoticeInfo>();

    public NoticeConfig()
    {
        
    }
    public  void Parse(XmlNode node)
    {
        if (node != null)
        {
            XmlNodeList nodes = node.ChildNodes;
            if (nodes != null && nodes.Count > 0)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    // Skips comments, text and whitespace nodes; only elements become notices.
                    if (!nodes[i].GetType().Equals(typeof(XmlElement)))
                    {
                        continue;
                    }
                    XmlElement xmlElement = (XmlElement)nodes[i];
                    NoticeInfo nInfo = new NoticeInfo();
                    // A missing id gives an empty string, which Int32.Parse rejects with
                    // FormatException. A repeated id stays twice in the list but only the last one
                    // is kept in the dictionary.
                    nInfo.id = Int32.Parse(xmlElement.GetAttribute("id"));
                    nInfo.buttonName = xmlElement.GetAttribute("buttonName");
                    nInfo.picDesc = xmlElement.GetAttribute("picDesc");
                    nInfo.fontDesc = xmlElement.GetAttribute("fontDesc");
                    noticeList.Add(nInfo);
                    noticeDic[nInfo.id] = nInfo;
                }
            }
        }
    }
    public NoticeInfo GetByID(int id)
    {
        if (noticeDic.ContainsKey(id))
        {
            return noticeDic[id];
        }
        return null;
    }
    public void Parse()
    {
        foreach (NoticeInfo info in noticeList)
        {
            noticeDic[info.id] = info;
        }
        // After this call noticeList is null, so Parse(XmlNode) must not run afterwards or its Add
        // throws NullReferenceException.
        noticeList = null;
    }

    public void WriteTest()
    {
    }
}

/// <summary>
/// 游戏通知
/// </summary>
[XmlType("notice")]
public class NoticeInfo
{
    [XmlAttribute]
    public int id;
    [XmlAttribute]
    public string buttonName;
    [XmlAttribute]
    public string picDesc;
    [XmlAttribute]
    public string fontDesc;

}
