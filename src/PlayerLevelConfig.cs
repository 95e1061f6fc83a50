/*
 * Holds the player level table: LvExp rows pairing a level with an experience value, and Factor
 * rows holding win, lost and flat integers. Parse walks the child elements of the Config root and
 * hands each LvExp or Factor element to its own parser, which turns that element's children into
 * rows. protobuf-net fills the same two private lists through their ProtoMember fields, and
 * ConfigManager indexes the LvExp list by level.
 */
using System.Xml;
using System;

using System.Collections.Generic;
using System.Xml.Serialization;

using ProtoBuf;

/*
 * 玩家等级配置表（研发需求文档第四版6.0 玩家与球队等级 48）
 * 根据经验值来算的等级
 * */
[ProtoInclude(1, typeof(PlayerLevelConfig.LvExp))]
[ProtoContract]
[ProtoInclude(2, typeof(PlayerLevelConfig.Factor))]
public class PlayerLevelConfig : BaseConfig
{   
	[ProtoContract]
	public class LvExp{
		[ProtoMember(1)]
		public int LV;
		[ProtoMember(2)]
		public int EXP;
	};
	
	[ProtoContract]
	public class Factor{
		[ProtoMember(1)]
		public int win;
		[ProtoMember(2)]
		public int lost;
		[ProtoMember(3)]
		public int flat;
	};
    
   /// <summary>
   /// Both lists stay null until parsed; ConfigManager checks GetLvExpList for null before indexing
   /// it.
   /// </summary>
   [ProtoMember(1)]
   private List<LvExp> LvExpNodeList;
    [ProtoMember(2)]
    private List<Factor> FactorNodeList;
    
	[ProtoIgnore]
	public readonly string urlKey = "PlayerLevelConfig";

	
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
        for (int i = 0; i < nodes.Count; i++)
        {
            if (!nodes[i].GetType().Equals(typeof(XmlElement)))
            {
                continue;
            }
            XmlElement xmlElement = (XmlElement)nodes[i];

            // Names are matched exactly and case-sensitively, and other elements are ignored. A
            // second LvExp or Factor element replaces the list built from the first.
            if (xmlElement.Name == "LvExp")
            {
                ParseLvExpNode(xmlElement);
            }
            if (xmlElement.Name == "Factor")
            {
                ParseFactorNode(xmlElement);
            }
        }
    }


    /// <summary>
    /// Row element names are not checked; each child element needs integer LV and EXP attributes,
    /// as in &lt;item LV="3" EXP="1200"/&gt;, or Int32.Parse throws. An LvExp element with no
    /// children returns before the list is replaced.
    /// </summary>
    public void ParseLvExpNode(XmlNode node)
    {
        if (node == null)
        {
            return;
        }
        XmlNodeList nodes = node.ChildNodes;
        if (nodes == null || nodes.Count == 0)
        {
            return;
        }

        LvExpNodeList = new List<LvExp>();

        for (int i = 0; i < nodes.Count; i++)
        {
            if (!nodes[i].GetType().Equals(typeof(XmlElement)))
            {
                continue;
            }
            XmlElement xmlElement = (XmlElement)nodes[i];
            LvExp lvExp = new LvExp();

            lvExp.LV = Int32.Parse(xmlElement.GetAttribute("LV"));
            lvExp.EXP = Int32.Parse(xmlElement.GetAttribute("EXP"));

            LvExpNodeList.Add(lvExp);
        }
    }
    public List<LvExp> GetLvExpList()
    {
        return LvExpNodeList;
    }
    
    /// <summary>
    /// Follows ParseLvExpNode, reading integer win, lost and flat attributes from each child
    /// element.
    /// </summary>
    public void ParseFactorNode(XmlNode node)
    {
        if (node == null)
        {
            return;
        }
        XmlNodeList nodes = node.ChildNodes;
        if (nodes == null || nodes.Count == 0)
        {
            return;
        }

        FactorNodeList = new List<Factor>();

        for (int i = 0; i < nodes.Count; i++)
        {
            if (!nodes[i].GetType().Equals(typeof(XmlElement)))
            {
                continue;
            }
            XmlElement xmlElement = (XmlElement)nodes[i];
            Factor factor = new Factor();

            factor.win = Int32.Parse(xmlElement.GetAttribute("win"));
            factor.lost = Int32.Parse(xmlElement.GetAttribute("lost"));
            factor.flat = Int32.Parse(xmlElement.GetAttribute("flat"));

            FactorNodeList.Add(factor);
        }
    }
    public List<Factor> GetFactorList()
    {
        return FactorNodeList;
    }
}

[ProtoContract]
public class RandomNameConfig  : BaseConfig
{
	[ProtoMember(1)]
	public int Id;  
	[ProtoMember(2)]
	public string Name;		// 中文名，随机名
	[ProtoMember(3)]     //多条同类型的单独设置，整合到一个类里
	private List<RandomNameConfig> list; 
	
	[ProtoIgnore]
	public readonly string urlKey = "RandomNameConfig";
	  
	/// <summary>
	/// One class serves as both container and row: the container's list holds RandomNameConfig
	/// instances whose own list stays null. Rows keep file order, which ConfigManager.GetNPCName
	/// depends on when it slices the list into blocks by index.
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
        list = new List<RandomNameConfig>();
        for (int i = 0;  i < nodes.Count; i++)
        {
            if (!nodes[i].GetType().Equals(typeof(XmlElement)))
            {
                continue;
            }
            XmlElement xmlElement = (XmlElement)nodes[i];
			RandomNameConfig randomName = new RandomNameConfig();
            // Id must be an integer or Int32.Parse throws; Name is taken as written, and is an
            // empty string when the attribute is absent.
            randomName.Id = Int32.Parse(xmlElement.GetAttribute("Id"));
			randomName.Name = xmlElement.GetAttribute("Name");
            list.Add(randomName); 
        }
    }
    public List<RandomNameConfig> GetList(){
		return list;
	}
}
