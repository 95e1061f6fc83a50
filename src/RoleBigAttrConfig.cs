/*
 * Holds per-position, per-level player stats: six float values for each pos and level pair. Parse
 * builds one row object per child element into a private list that protobuf-net can also fill, and
 * ConfigManager groups that list by pos, then level, for GetBigAttr.
 */
using System.Xml.Serialization;
using ProtoBuf;
using System.Xml;
using System;
using System.Globalization;
using System.Collections.Generic;

[ProtoContract]
public class RoleBigAttrConfig: BaseConfig
{
	
	/******************
	 * <item pos="1" level="1" dribbling="329" attack="142" defend="122" power="174" speed="184" pass="215" />
	**/
	[ProtoMember(1)]
	public int pos; 			// 位置，1-11（和12-1是不同的球员），也包括了教练的位置范围（12-23）
	[ProtoMember(2)]
	public int level; 			// 等级
	[ProtoMember(3)]
	public float dribbling; 	// 带球 
	[ProtoMember(4)]
	public float attack; 		// 攻击
	[ProtoMember(5)]
	public float defend; 		// 防备
	[ProtoMember(6)]
	public float power; 		// 力量
	[ProtoMember(7)]
	public float speed; 		// 速度
	[ProtoMember(8)]
	public float pass; 			// 传球
	[ProtoMember(9)]     //多条同类型的单独设置，整合到一个类里
	private List<RoleBigAttrConfig> list;
	
	[ProtoIgnore]
	public readonly string urlKey = "RoleBigAttrConfig";
	  
	/// <summary>
	/// Values such as "1.5" are read with a dot for the decimal point, whatever the culture.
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
        
        // Reached only when the node has children; a null or empty node leaves any earlier list in
        // place.
        list = new List<RoleBigAttrConfig>();
        
        for (int i = 0; i < nodes.Count; i++)
        {
            if (!nodes[i].GetType().Equals(typeof(XmlElement)))
            {
                continue;
            }
            XmlElement xmlElement = (XmlElement)nodes[i];
			RoleBigAttrConfig roleBigAttr = new RoleBigAttrConfig();
            // pos and level must be integers, and each pair must be unique because ConfigManager
            // adds rows by level under each pos and a repeat throws. For the sample row, pos 1 and
            // level 1 make the entry that GetBigAttr(1, 1) returns.
            roleBigAttr.pos = Int32.Parse(xmlElement.GetAttribute("pos"));
			roleBigAttr.level = Int32.Parse(xmlElement.GetAttribute("level"));
			roleBigAttr.dribbling = float.Parse(xmlElement.GetAttribute("dribbling"), CultureInfo.InvariantCulture);
			roleBigAttr.attack = float.Parse(xmlElement.GetAttribute("attack"), CultureInfo.InvariantCulture);
			roleBigAttr.defend = float.Parse(xmlElement.GetAttribute("defend"), CultureInfo.InvariantCulture);
			roleBigAttr.power = float.Parse(xmlElement.GetAttribute("power"), CultureInfo.InvariantCulture);
			roleBigAttr.speed = float.Parse(xmlElement.GetAttribute("speed"), CultureInfo.InvariantCulture);
			roleBigAttr.pass = float.Parse(xmlElement.GetAttribute("pass"), CultureInfo.InvariantCulture);
			
			list.Add(roleBigAttr);  
        }
    }
    
    /// <summary>
    /// Null until Parse has seen a node with children, or until protobuf-net has filled it.
    /// </summary>
    public List<RoleBigAttrConfig> GetList(){
		return list;
	}
}
