/*
 * Loads game configuration tables into static properties and serves lookups over them. Two paths
 * fill the same properties: Load reads zlib-compressed .res records asynchronously and passes each
 * to ParseByte, which sends protobuf payloads to ParseBinXml and XML text to ParseXml, while
 * LoadAllConfig reads fixed TextAssets and goes straight to ParseXml. The lookup methods, such as
 * GetBigAttr, build their dictionaries from the parsed config on the first call and keep them, so
 * the matching config must be parsed before the first lookup or reading its list throws
 * NullReferenceException. GameConfig.Load parses the camera settings, then calls LoadAllConfig;
 * SceneConfig and CameraParam read float values from that camera XML.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using System.IO;
using System.Xml.Serialization;
using ProtoBuf;
using System.Text;
using System.Linq;
using System.Globalization;
using zlib;
using UnityEngine;
using GameCfg;

public class ConfigManager
{

	/// <summary>
	/// Lookup caches built lazily by the accessor methods below from the parsed config objects;
	/// once created they are not rebuilt, even if a later parse replaces the config they came from.
	/// </summary>
	private static Dictionary<int, RoleAttrConfig> roleAttrConfigDic;
	private static Dictionary<int,Dictionary<int,RoleBigAttrConfig>> roleBigAttrConfigDic;
	private static Dictionary<int, Dictionary<int, RoleSmallAttrConfig>> roleSmallAttrConfigDic;
	private static Dictionary<int, PlayerLevelConfig.LvExp> playerLevelConfigDic;
	private static Dictionary<int, RandomNameConfig> randomNameDic;

	/// <summary>
	/// Holds the split HandleType array for each animation id; GetAnimationType fills an entry the
	/// first time that id is found.
	/// </summary>
	private static Dictionary<int, string[]> AnimationConfigDic = new Dictionary<int, string[]>();
	/// <summary>
	/// Progress counters for Load: currCount rises by one as each .res record finishes parsing, so
	/// it reaches allCount once every counted record is done. Load reassigns allCount but leaves
	/// currCount as it is.
	/// </summary>
	public static int currCount = 0;
	public static int allCount = 0;
	// Return deserialized object from bytes
	static T ProtoDeserialize<T>(byte[] xml) where T : BaseConfig
    {
		Debuger.Log("Deserialize: " + typeof(T).Name + "   start time "+ System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss fff"), LogColor.darkYellow);
   		MemoryStream ms = new MemoryStream(xml);

        T obj = ProtoBuf.Serializer.Deserialize<T>(ms);
		// Parse receives null, so the shown overrides call base.Parse and return at once, leaving
		// untouched the list that protobuf-net filled.
		obj.Parse(null);
		ms.Flush();
		ms.Dispose();
		Debuger.Log(" ok time "+ System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss fff"), LogColor.green);
		return obj;
    }
	
	/// <summary>
	/// Writes t as XML through XmlSerializer into a fixed file, which File.Create truncates or
	/// creates.
	/// </summary>
	static void Serialize<T>(T t)
	{
		XmlSerializer xml = new XmlSerializer(typeof(T)); //序列化对象

		using(Stream stream = File.Create("d:\\TestClass.xml")) //序列化xml存储路径
		{
			//上述创建类为xml文件的存储路径及文件名称
			xml.Serialize(stream,t);
		}
	}

	/// <summary>
	/// Starts one asynchronous load for each .res entry under common/config and returns before any
	/// has finished; each completion callback decompresses, parses and counts its own record.
	/// </summary>
	public static void Load(Action onFinishLoad)
	{
		List<LocalVersion.ResInfo> resInfoList = ResmgrNative.Instance.verLocal.GetResInfoList("common/config");
		ResmgrNative.Instance.taskState.Clear();
		// allCount counts the ".res" entries only, the ones that raise currCount.
		allCount = resInfoList.FindAll(ri => ri.FileName.IndexOf(".res") != -1).Count;
		foreach(LocalVersion.ResInfo ri in resInfoList)
		{
			// IndexOf finds ".res" anywhere in the name, not only at its end, so a name such as
			// "x.res.bak" is loaded too; allCount uses the same test, so the two counts agree.
			if(ri.FileName.IndexOf(".res") != -1)
			{
				// Asyn load at once
				ri.BeginLoadBytes((allByte, tag) =>
				{
					MemoryStream ms = new MemoryStream(allByte);
					// The payload is zlib-compressed; reading through ZInputStream inflates it.
					ZInputStream zip = new ZInputStream(ms);
					byte[] buffer = new byte[4];
					//读取文件版本，直接跳过这四个字节
					int tmp = zip.read(buffer, 0, 4);
					List<byte> DataList = new List<byte>();
					byte[] buffer2 = new Byte[4096];

					List<byte> mList = new List<byte>();
					int totalNum = 0;
					// Reads 4096-byte chunks until read returns 0, keeping only the first totalNum
					// bytes of each: a short last read of 1000 bytes adds 1000 bytes, not stale
					// data from the chunk before.
					while((totalNum = zip.read(buffer2, 0, 4096)) > 0) {
						mList.AddRange(buffer2);
						DataList.AddRange(mList.GetRange(0, totalNum));
						mList.Clear();
					}
					
					/*******************  parse xml configs **********************/ 
					ParseByte(DataList);

					// Counted only after ParseByte returns, so an exception while parsing leaves
					// currCount below allCount.
					currCount++;
					zip.Close();
					ms.Dispose();
				});
			}
		}
	}

	/// <summary>
	/// Decodes one record: a 4-byte name length, the UTF-8 name, a 4-byte payload length, then the
	/// payload, with lengths in BitConverter's machine byte order. For the name "lineup.bin.xml"
	/// (14 bytes) the name spans offsets 4 to 17, the payload length sits at 18 and the payload
	/// starts at 22. Bytes after the payload are not read.
	/// </summary>
	static void ParseByte(List<byte> DataList) {
		int pos = 0;
		int len = 0;
		len = BitConverter.ToInt32(DataList.GetRange(pos, 4).ToArray(), 0); 
		pos += 4;    
		byte[] bytes_Name = DataList.GetRange(pos, len).ToArray();   
		string fileName = Encoding.UTF8.GetString(bytes_Name);   
		pos += bytes_Name.Length; 
		
		int xmlLen=BitConverter.ToInt32(DataList.GetRange(pos,4).ToArray(), 0);    
		pos+=4;  
		byte[] xml = DataList.GetRange(pos, xmlLen).ToArray();  
		pos += xml.Length;    

		// Decoded for every record, though the protobuf branch passes the raw bytes and does not
		// use this string.
		string xmlStr = Encoding.UTF8.GetString(xml);  

		Debuger.Log("---->> fileName  :  " + fileName, LogColor.green);   
		// Any other name is handled as XML text and must match a ParseXml case exactly for its
		// table to be stored.
		if(fileName.Contains(".bin.xml")) {  //解析序列化的xml文件  
			ParseBinXml(fileName, xml); 
		} else { //解析未序列化的xml文件，防止字节转换成字符串导致序列化失败  
			ParseXml(fileName, xmlStr);    
		}   
	}
   
	static void ParseBinXml(string fileName, byte[] xml) {
		// Only "lineup.bin.xml" is recognised, and it fills roleAttrConfig, the same property the
		// XML path sets; other binary names are dropped without a log.
		switch(fileName) {
			case "lineup.bin.xml": 
				roleAttrConfig = ProtoDeserialize<RoleAttrConfig>(xml);
				break;
		}
	}
	
	/// <summary>
	/// Synchronous counterpart of Load: reads the seven named TextAssets from config/ and parses
	/// them in array order.
	/// </summary>
	public static void LoadAllConfig () 
	{ 
		string[] configNames = new string[]{"RandomNameConfig", 
			"AnimationConfig", 
			"PlayerLevelConfig", 
			"RoleAttrConfig", 
			"RoleBigAttrConfig", 
			"RoleSmallAttrConfig", 
			"NoticeConfig"}; 
		foreach (string name in configNames) {  
			// If an asset is missing or is not a TextAsset, the as-cast yields null and reading
			// .text throws NullReferenceException, which stops the remaining configs from loading.
			TextAsset textAsset = Singleton<ResMgr>.Instance.GetObj("config/" + name, true)as TextAsset; 
			Debuger.Log("-*---->> xml  " + name, LogColor.darkYellow);
			ParseXml(name, textAsset.text);
		}
	} 

	static void ParseXml(string fileName, string xml) { 
		// These two names are skipped here; GameConfig.Load reads the camera XML through
		// CameraParam instead. "RandomNameConfig" is a different name and still reaches the
		// switch.
		if (fileName == "camera" || fileName == "randomName") 
		{ 
			return; 
		} 
		XmlDocument xmlDoc = new XmlDocument(); 
		// With no resolver, LoadXml fetches no external DTD or entity that the text refers to.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(xml);  
		// Tables must sit under a root element named Config; without one, root is null and Parse
		// receives null, which the shown overrides treat as empty.
		XmlNode root = xmlDoc.SelectSingleNode("Config"); 
		// A name matching no case is parsed and then discarded. Each case replaces its config
		// property, but a lookup dictionary already built from the old object is kept.
		switch(fileName) {
			case "RoleAttrConfig": //球员属性	
				roleAttrConfig = new RoleAttrConfig();
				roleAttrConfig.Parse(root); 
				break;
			case "RoleBigAttrConfig"://球员大属性
				roleBigAttrConfig = new RoleBigAttrConfig();
				roleBigAttrConfig.Parse(root);
				break;
			case "RoleSmallAttrConfig"://球员小属性
				roleSmallAttrConfig = new RoleSmallAttrConfig();
				roleSmallAttrConfig.Parse(root);
				break;
			case "PlayerLevelConfig": //根据战绩，增加表，1不仅存储球员，还存储玩家身等级
				playerLevelConfig = new PlayerLevelConfig();
				playerLevelConfig.Parse(root);  
				break;
			case "AnimationConfig":
				animationConfig = new AnimationConfig();
				animationConfig.Parse(root);  
				break; 
			case "NoticeConfig":
				noticeConfig = new NoticeConfig();
				noticeConfig.Parse(root);
				break;
			case "RandomNameConfig":
				randomNameConfig = new RandomNameConfig();
				randomNameConfig.Parse(root);  
				break;
		} 
		xmlDoc = null; 
	} 


	/*************************************************************
	 * 		球员Pos属性 （一类，前后中影响不大） 
	 * ************************************************************/
	public static RoleAttrConfig roleAttrConfig { get; private set; } 
	/// <summary>
	/// Indexes every row by Pos on the first call; two rows with the same Pos make Dictionary.Add
	/// throw ArgumentException. If GetList is null, the empty dictionary is still cached, so a
	/// later parse will not fill it.
	/// </summary>
	public static Dictionary<int, RoleAttrConfig> RoleAttrConfigDic() {
		if(roleAttrConfigDic == null) {
			roleAttrConfigDic = new Dictionary<int, RoleAttrConfig>();  
			if(roleAttrConfig.GetList() != null) {
				List<RoleAttrConfig> configList = new List<RoleAttrConfig>();
				configList.AddRange(roleAttrConfig.GetList());
				for(int i = 0; i < configList.Count; i++) {
					roleAttrConfigDic.Add(configList[i].Pos, configList[i]);
				}
			}
		}
		return roleAttrConfigDic;
	}

	/// <summary>
	/// Returns null for an unknown pos instead of throwing.
	/// </summary>
	public static RoleAttrConfig GetRoleAttrConfigById(int pos) {
		RoleAttrConfig roleAttr = null;  
		Dictionary<int, RoleAttrConfig> dic = RoleAttrConfigDic();
		if(dic != null && dic.ContainsKey(pos)) {
			roleAttr = dic[pos];
		}     
		return roleAttr;
	}
	/* **************************************************************  
	 * 		球员大属性（二类，会随着等级增长有明显变化 
	 * ***************************************************************/
	public static RoleBigAttrConfig roleBigAttrConfig { get; private set; }  
	/// <summary>
	/// Groups rows by pos, then by level: rows (pos 1, level 1) and (pos 1, level 2) land in one
	/// inner dictionary under key 1. A repeated pos and level pair makes Add throw
	/// ArgumentException.
	/// </summary>
	public static Dictionary<int, Dictionary<int, RoleBigAttrConfig>> RoleBigAttrConfigDic() {
		if(roleBigAttrConfigDic == null) {
			roleBigAttrConfigDic = new Dictionary<int, Dictionary<int, RoleBigAttrConfig>>();  
			if(roleBigAttrConfig.GetList() != null) {
				List<RoleBigAttrConfig> configList = new List<RoleBigAttrConfig>();
				configList.AddRange(roleBigAttrConfig.GetList());
				for(int i = 0; i < configList.Count; i++) {
					if(!roleBigAttrConfigDic.ContainsKey(configList[i].pos)) {
						roleBigAttrConfigDic[configList[i].pos] = new Dictionary<int, RoleBigAttrConfig>(); 
						roleBigAttrConfigDic[configList[i].pos].Add(configList[i].level, configList[i]);
					}else {
						roleBigAttrConfigDic[configList[i].pos].Add(configList[i].level, configList[i]);
					}
				}
			}
		} 
		return roleBigAttrConfigDic;
	}      
	/// <summary>
	/// Null unless both the pos and that level under it exist.
	/// </summary>
	public static RoleBigAttrConfig GetBigAttr(int pos, int lv) {
		Dictionary<int, Dictionary<int, RoleBigAttrConfig>> dic = RoleBigAttrConfigDic();
		RoleBigAttrConfig roleAttr = null; 
		if(dic != null && dic.ContainsKey(pos) && dic[pos].ContainsKey(lv)) {
			roleAttr = dic[pos][lv];
		}     
		return roleAttr;
	}     
	/* **************************************************************  
	 * 		球员小属性（二类，会随着等级增长有明显变化  
	 * ***************************************************************/
	public static RoleSmallAttrConfig roleSmallAttrConfig { get; private set; }  
	/// <summary>
	/// Same two-level grouping by pos, then level, as RoleBigAttrConfigDic, with the same rule that
	/// a repeated pair throws.
	/// </summary>
	public static Dictionary<int, Dictionary<int, RoleSmallAttrConfig>> RoleSmallAttrConfigDic() {
		if(roleSmallAttrConfigDic == null) {
			roleSmallAttrConfigDic = new Dictionary<int, Dictionary<int, RoleSmallAttrConfig>>();  
			if(roleSmallAttrConfig.GetList() != null) {
				List<RoleSmallAttrConfig> configList = new List<RoleSmallAttrConfig>();
				configList.AddRange(roleSmallAttrConfig.GetList());
				for(int i = 0; i < configList.Count; i++) {
					if(!roleSmallAttrConfigDic.ContainsKey(configList[i].pos)) {
						roleSmallAttrConfigDic[configList[i].pos] = new Dictionary<int, RoleSmallAttrConfig>(); 
						roleSmallAttrConfigDic[configList[i].pos].Add(configList[i].level, configList[i]);
					}else {
						roleSmallAttrConfigDic[configList[i].pos].Add(configList[i].level, configList[i]);
					}
				}
			}
		}  
		return roleSmallAttrConfigDic;
	}    
	public static RoleSmallAttrConfig GetSmallAttr(int pos, int lv) {
		Dictionary<int, Dictionary<int, RoleSmallAttrConfig>> dic = RoleSmallAttrConfigDic();  
		RoleSmallAttrConfig roleAttr = null;   
		if(dic != null && dic.ContainsKey(pos) && dic[pos].ContainsKey(lv)) {
			roleAttr = dic[pos][lv];
		}     
		return roleAttr; 
	}       

	public static PlayerLevelConfig playerLevelConfig { get; private set; }  
	/// <summary>
	/// Keys each LvExp row by LV; a repeated LV throws ArgumentException. playerLevelConfig must be
	/// parsed before the first call.
	/// </summary>
	public static Dictionary<int, PlayerLevelConfig.LvExp> PlayerLevelConfigDic() {
		if(playerLevelConfigDic == null) {
			playerLevelConfigDic = new Dictionary<int, PlayerLevelConfig.LvExp>();  
			if(playerLevelConfig.GetLvExpList() != null) {
				List<PlayerLevelConfig.LvExp> configList = new List<PlayerLevelConfig.LvExp>();
				configList.AddRange(playerLevelConfig.GetLvExpList());
				for(int i = 0; i < configList.Count; i++) {
						playerLevelConfigDic.Add(configList[i].LV, configList[i]);
				}
			}
		}  
		return playerLevelConfigDic;
	}     
	public static PlayerLevelConfig.LvExp GetPlayerLevelConfigByLev(int lv) {
		PlayerLevelConfig.LvExp playerLevel = null; 
		Dictionary<int, PlayerLevelConfig.LvExp> dic = PlayerLevelConfigDic();
		if(dic != null && dic.ContainsKey(lv)) {
			playerLevel = dic[lv];
		}     
		return playerLevel;
	}  


	public static AnimationConfig animationConfig { get; private set; }

	/// <summary>
	/// Checks the cache, then scans the list for the id and caches HandleType split on ';', so
	/// "a;b" yields ["a","b"]. A miss returns null and is not cached, so each later miss scans
	/// again.
	/// </summary>
	public static string[] GetAnimationType(int animationId) {
		if(AnimationConfigDic.ContainsKey(animationId)) {
			return AnimationConfigDic[animationId];
		} 
		List<AnimationConfig> aList = animationConfig.GetList();
		foreach(AnimationConfig a in aList) {
			if(a.ID == animationId) {
				AnimationConfigDic[animationId] = a.HandleType.Split(';');
				return AnimationConfigDic[animationId];
			}
		} 
		return null;
	}
	
	public static NoticeConfig noticeConfig { get; private set; }
	
	public static RandomNameConfig randomNameConfig { get; private set; }
	
	
	/// <summary>
	/// Unlike the other accessors, this one stores nothing while GetList is null, so it keeps
	/// returning null and tries again on later calls. Rows go in through the indexer, so a repeated
	/// Id keeps the last row rather than throwing.
	/// </summary>
	public static Dictionary<int, RandomNameConfig> RandomNameDic() {
		Dictionary<int, RandomNameConfig> rDic = null;
		if(randomNameDic == null) {
			if(randomNameConfig.GetList() != null) { 
				randomNameDic = new Dictionary<int, RandomNameConfig>();
				List<RandomNameConfig> configList = new List<RandomNameConfig>();
				configList.AddRange(randomNameConfig.GetList());  
				for(int i = 0; i < configList.Count; i++) {
					randomNameDic[configList[i].Id] = configList[i];
				}
			}
		} 
		rDic = randomNameDic;   
		return rDic;
	}    
	
	/// <summary>
	/// Returns an empty string while no name list has been parsed.
	/// </summary>
	public static string GetRandomName() {
		string name = string.Empty;
		if(randomNameConfig.GetList() != null) {
				// The int Random.Range excludes its upper bound, so any name, the last included, can be chosen.
				name = randomNameConfig.GetList()[UnityEngine.Random.Range(0, randomNameConfig.GetList().Count)].Name;
		}
		return name; 
	}

	/*******************************************
	 *  playerId 玩家playerId 
	 * *****************************************/
	public static string GetNPCName(int playerId, int id) {
		// Splits the name list into eight equal blocks, takes the block after playerId's own, and
		// falls back to playerId's block when the next one would reach the end; id modulo the
		// block size picks the name. With 80 names, playerId 2 and id 10007: block size 10, range
		// 30 to 40, offset 7, name at index 37. With playerId 7 the range 80 to 90 is past the
		// end, the fallback 70 to 80 fails the end check, and an empty string is returned.
		string name = string.Empty;
		List<RandomNameConfig> configList = new List<RandomNameConfig>();
		if(randomNameConfig.GetList() == null) {
			Debuger.Log("---->>> GetNPCName  error !!!  randomNameConfig.GetList() == null ");
			return name;
		}
		configList.AddRange(randomNameConfig.GetList());
		int playerMax = 8;
		// With fewer than eight names the block size is 0, both indexes become 0, the start check
		// below fails, and the modulo by zero is never reached.
		int startIndex = configList.Count / playerMax;   
		int startIndex_ = startIndex * (playerId + 1);
		int endIndex_ = startIndex * (playerId + 2);
		// The fallback is taken when the next block would end at or after index Count - 1.
		if(startIndex_ >= endIndex_ || endIndex_ >= configList.Count - 1) {
			startIndex_ = startIndex * playerId;  
			endIndex_ = startIndex * (playerId + 1);
		}  
		if(startIndex_ > 0 && endIndex_ < configList.Count) { 
			int randomIndex = id % startIndex;   		// NPC格式    NPC10001  从开始的数字（数据量较大）
			int index = startIndex_ + randomIndex;   
			// Only index 0 is rejected here; every other index in range is accepted.
			if(configList.Count > index && index > 0) {
				name = configList[startIndex_ + randomIndex].Name;
			}else {
				Debuger.Log("---->>> GetNPCName random error 0000 !!!  ");
			}
		}else {
			Debuger.Log("---->>> GetNPCName random error !!!  ");
		} 
		return name; 
	}     
}

namespace GameCfg
{
	public class GameConfig {   
		// SceneName || position 
		public static CameraParam camera;
		public static string Version = "f4";  
		/// <summary>
		/// Loads config/camera first, then parses every other table synchronously through
		/// ConfigManager.LoadAllConfig.
		/// </summary>
		public static void Load() {
			TextAsset textAsset = Singleton<ResMgr>.Instance.GetObj("config/camera", true)as TextAsset;
			camera = new CameraParam();
			camera.Load(textAsset.text);
			ConfigManager.LoadAllConfig();
		}
	}
	/// <summary>
	/// Reads comma-separated floats under one scene element; a missing tag throws
	/// NullReferenceException; the numbers are read with a dot for the decimal point, whatever the culture.
	/// </summary>
	public class SceneConfig
    {
		private System.Security.SecurityElement cfg;
        public SceneConfig(System.Security.SecurityElement cfg)
        {
            this.cfg = cfg;
        }
        /// <summary>
        /// Expects "x,y"; "1.5,2" gives (1.5, 2). Values after the second are ignored, and fewer
        /// than two throw IndexOutOfRangeException.
        /// </summary>
        public Vector2 GetSceneF2(string param)
        {
            string str = cfg.SearchForChildByTag(param).Text;
            string[] arr = str.Split(',');
            return new Vector2(float.Parse(arr[0], CultureInfo.InvariantCulture), float.Parse(arr[1], CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Same as GetSceneF2 but reads three values into x, y and z.
        /// </summary>
        public Vector3 GetSceneF3(string param)
        {
            string str = cfg.SearchForChildByTag(param).Text;
            string[] arr = str.Split(',');
            return new Vector3(float.Parse(arr[0], CultureInfo.InvariantCulture), float.Parse(arr[1], CultureInfo.InvariantCulture), float.Parse(arr[2], CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Four values become Rect(x, y, width, height), in that order.
        /// </summary>
        public Rect GetSceneF4(string param)
        {
            string str = cfg.SearchForChildByTag(param).Text;
            string[] arr = str.Split(',');
            return new Rect(float.Parse(arr[0], CultureInfo.InvariantCulture), float.Parse(arr[1], CultureInfo.InvariantCulture),float.Parse(arr[2], CultureInfo.InvariantCulture),float.Parse(arr[3], CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// The whole tag text is parsed as a single float, not split into a list.
        /// </summary>
        public float GetSceneF1(string param)
        {
            string str = cfg.SearchForChildByTag(param).Text;
            return float.Parse(str, CultureInfo.InvariantCulture);
        }
    }
	
	public class CameraParam
    {
        public System.Security.SecurityElement Cfg;
       
        public CameraParam()
        {

        }
        /// <summary>
        /// Parses the text into a SecurityElement tree kept in Cfg; this must run before
        /// GetSceneCfg.
        /// </summary>
        public void Load(string xml)
        {
            Mono.Xml.SecurityParser sp = new Mono.Xml.SecurityParser();
            sp.LoadXml(xml);           
            Cfg = sp.ToXml();
        }
        /// <summary>
        /// Wraps the child element whose tag is the scene name; for an unknown scene it wraps null,
        /// and each getter then throws NullReferenceException.
        /// </summary>
        public SceneConfig GetSceneCfg(string scene)
        {
            SceneConfig sceneCfg = new SceneConfig(Cfg.SearchForChildByTag(scene));
            return sceneCfg;
        } 
    }
}
