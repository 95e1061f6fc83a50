/*
 * Holds the player attribute table, one row per player with id, name, sex, position, type, height
 * and a GoodAt text. Parse turns each child element of the node into a row object kept in a
 * private list, which protobuf-net can also fill from binary data. ConfigManager indexes that list
 * by Pos.
 */
using UnityEngine; 
using System.Collections.Generic;
using System.Xml;
using System;
using System.Xml.Serialization;
using ProtoBuf;
 
/*
 * 球员属性表 (研发需求文档第四版11.0 球员本金系统32页)
 * 球员的由属性组成
 *  球员属性不区分公有私有，都是存储在该属性表中
 */
 [ProtoContract]
public class RoleAttrConfig : BaseConfig
{   
	/******************
	 * <description>Id="1001" Sex="男" Pos="1" Type="0" Cost="45200" Height="161" GoodAt="外线"</description>
	 * <description>Id="1002" Sex="男" Pos="4" Type="1" Cost="45200" Height="172" GoodAt="后卫"</description>
	**/
	
	[ProtoMember(1)]
	public int Id;  
	[ProtoMember(2)]
	public string Name;		// "name":
	[ProtoMember(3)]
	public string Sex;		// "性别": null,
	[ProtoMember(4)]
	public int Pos;			// "Pos":1,    //对应策划案中的球员位置，对应球员的大属性，战力值
	[ProtoMember(5)]
	public string Type;		// "Type":"0", //0表示传控型，1表示冲击型 
	[ProtoMember(6)]
	public int Height;		// "Height":"0", //身高，备用，目前战力值不考虑这些指标 
	[ProtoMember(7)]
	public string GoodAt;	// "GoodAt":"后卫", //对应的Pos解释  
	
	
	[ProtoMember(8)]     //多条同类型的单独设置，整合到一个类里
	private List<RoleAttrConfig> list;  
	
	[ProtoIgnore]
	public readonly string urlKey = "RoleAttrConfig";
	  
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
        // The list is replaced only when the node has children; a null or empty node leaves any
        // earlier list in place.
        list = new List<RoleAttrConfig>();
        for (int i = 0; i < nodes.Count; i++)
        {
            if (!nodes[i].GetType().Equals(typeof(XmlElement)))
            {
                continue;
            }
            XmlElement xmlElement = (XmlElement)nodes[i];
			RoleAttrConfig roleAttr = new RoleAttrConfig();
            // Id, Pos and Height go through Int32.Parse and throw FormatException when missing or
            // not integers, while absent string fields become empty. Cost from the sample rows is
            // not read. Pos must be unique across rows because ConfigManager keys its dictionary
            // by it.
            roleAttr.Id = Int32.Parse(xmlElement.GetAttribute("Id"));
			roleAttr.Name = xmlElement.GetAttribute("Name"); 
			roleAttr.Sex = xmlElement.GetAttribute("Sex");
			roleAttr.Pos = Int32.Parse(xmlElement.GetAttribute("Pos"));
			roleAttr.Type = xmlElement.GetAttribute("Type");
			roleAttr.Height = Int32.Parse(xmlElement.GetAttribute("Height"));
			roleAttr.GoodAt = xmlElement.GetAttribute("GoodAt");
            list.Add(roleAttr);  
        }
    }
    public List<RoleAttrConfig> GetList(){
		return list;
	}
}
