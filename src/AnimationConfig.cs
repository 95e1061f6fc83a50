using System;
using System.Collections.Generic;
using System.Xml;
using ProtoBuf;

/*
 * Animation table: what each animation does (ActionHandleType numbers, ';'-separated), used to
 * pick the effects played with it. A row: <Animation ID="1001" HandleType="1;4"/>
 * */
/// <summary>
/// Each instance is both a single row (ID, HandleType) and, on the root instance, the container of
/// all rows in list.
/// </summary>
[ProtoContract]
public class AnimationConfig : BaseConfig
{
    /// <summary>
    /// The animation id, the same number as the animator state's name.
    /// </summary>
    [ProtoMember(1)]
    public int ID;
    /// <summary>
    /// ActionHandleType numbers separated by ';', e.g. "1;4" for shoot and dribble.
    /// </summary>
    [ProtoMember(2)]
    public string HandleType;
    [ProtoMember(3)]
    private List<AnimationConfig> list;

    /// <summary>
    /// Every element child needs an integer ID attribute; a missing HandleType reads as "".
    /// </summary>
    public override void Parse(XmlNode node)
    {
        base.Parse(node);
        if (node == null)
        {
            return;
        }
        XmlNodeList nodes = node.ChildNodes;
        if (nodes == null || nodes.Count == 0)
        {
            return;
        }
        // The list is created only when the root has children, so an empty root leaves GetList()
        // returning null.
        list = new List<AnimationConfig>();
        for (int i = 0; i < nodes.Count; i++)
        {
            if (!nodes[i].GetType().Equals(typeof(XmlElement)))
            {
                continue;
            }
            XmlElement xmlElement = (XmlElement)nodes[i];
            AnimationConfig animation = new AnimationConfig();
            animation.ID = Int32.Parse(xmlElement.GetAttribute("ID"));
            animation.HandleType = xmlElement.GetAttribute("HandleType");
            list.Add(animation);
        }
    }

    public List<AnimationConfig> GetList()
    {
        return list;
    }
}
