/*
 * Holds a role attribute table that can be serialised with protobuf. Parse turns each XML element
 * child of the given node into one RoleSmallAttrConfig row with position, level and attribute
 * values, and collects the rows into a list that GetList returns. The base Parse always runs
 * first. A null or childless node leaves the list unset, so GetList then returns null. Row
 * instances never have a list of their own.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class RoleSmallAttrConfig : BaseConfig
{
    /// <summary>
    /// Excluded from protobuf serialisation.
    /// </summary>
    [ProtoIgnore]
    public readonly string urlKey = "RoleSmallAttrConfig";
    [ProtoMember(1)]
    public int pos;
    [ProtoMember(2)]
    public int level;
    [ProtoMember(3)]
    public float endurance;
    [ProtoMember(4)]
    public float speed;
    [ProtoMember(5)]
    public float power;
    [ProtoMember(6)]
    public float boundce;
    [ProtoMember(7)]
    public float agile;
    [ProtoMember(8)]
    public float dribbleSpeed;
    [ProtoMember(9)]
    public float dribbleTec;
    [ProtoMember(10)]
    public float ShootPower;
    [ProtoMember(11)]
    public int shootTec;
    [ProtoMember(12)]
    public int pass;
    [ProtoMember(13)]
    public int steals;
    [ProtoMember(14)]
    public float slidingTackle;
    [ProtoMember(15)]
    public float marker;
    [ProtoMember(16)]
    public float intercept;
    /// <summary>
    /// The row list is member 17, so it is serialised along with the containing config.
    /// </summary>
    [ProtoMember(17)]
    private List<RoleSmallAttrConfig> list;

	public RoleSmallAttrConfig()
	{
	}

    public override void Parse(XmlNode node)
    {
        base.Parse(node);

        if (node == null)
            return;

        XmlNodeList nodeList = node.ChildNodes;
        if (nodeList == null || nodeList.Count == 0)
            return;

        // A fresh list is created on every call, so parsing again discards the earlier rows.
        list = new List<RoleSmallAttrConfig>();

        for (int i = 0; i < nodeList.Count; ++i)
        {
            // The exact type check skips comments, text and whitespace nodes between elements.
            if (!nodeList[i].GetType().Equals(typeof(XmlElement)))
                continue;

            XmlElement nodeElement = (XmlElement)nodeList[i];

            RoleSmallAttrConfig item = new RoleSmallAttrConfig();
            // A missing or non-numeric attribute makes Parse throw, and list then holds only the
            // rows added so far.
            item.pos = int.Parse(nodeElement.GetAttribute("pos"));
            item.level = int.Parse(nodeElement.GetAttribute("level"));
            // Float fields are parsed with the invariant culture so '.' decimals read the same on
            // any device locale, whereas the integer fields use the current culture.
            item.endurance = float.Parse(nodeElement.GetAttribute("endurance"), CultureInfo.InvariantCulture);
            item.speed = float.Parse(nodeElement.GetAttribute("speed"), CultureInfo.InvariantCulture);
            item.power = float.Parse(nodeElement.GetAttribute("power"), CultureInfo.InvariantCulture);
            item.boundce = float.Parse(nodeElement.GetAttribute("boundce"), CultureInfo.InvariantCulture);
            item.agile = float.Parse(nodeElement.GetAttribute("agile"), CultureInfo.InvariantCulture);
            item.dribbleSpeed = float.Parse(nodeElement.GetAttribute("dribbleSpeed"), CultureInfo.InvariantCulture);
            item.dribbleTec = float.Parse(nodeElement.GetAttribute("dribbleTec"), CultureInfo.InvariantCulture);
            item.ShootPower = float.Parse(nodeElement.GetAttribute("ShootPower"), CultureInfo.InvariantCulture);
            item.shootTec = int.Parse(nodeElement.GetAttribute("shootTec"));
            item.pass = int.Parse(nodeElement.GetAttribute("pass"));
            item.steals = int.Parse(nodeElement.GetAttribute("steals"));
            item.slidingTackle = float.Parse(nodeElement.GetAttribute("slidingTackle"), CultureInfo.InvariantCulture);
            item.marker = float.Parse(nodeElement.GetAttribute("marker"), CultureInfo.InvariantCulture);
            item.intercept = float.Parse(nodeElement.GetAttribute("intercept"), CultureInfo.InvariantCulture);

            list.Add(item);
        }
    }

    public List<RoleSmallAttrConfig> GetList()
    {
        return list;
    }
}
