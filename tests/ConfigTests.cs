using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The shipped config tables, loaded as GameCenter loads them (GameConfig.Load through ResMgr
    /// and the engine's Resources), and the lookup rules the jobs rest on.
    /// </summary>
    [Collection("Engine")]
    public class ConfigTests
    {
        static ConfigTests()
        {
            GameCfg.GameConfig.Load();
        }

        static List<string> Names => ConfigManager.randomNameConfig.GetList().Select(n => n.Name).ToList();

        [Fact]
        public void Random_name_is_any_name_the_last_included()
        {
            var seen = new HashSet<string>();
            for (int i = 0; i < 3000; i++) seen.Add(ConfigManager.GetRandomName());
            Assert.Equal(Names.OrderBy(n => n), seen.OrderBy(n => n));
        }

        /// <summary>
        /// The names are cut into 8 bands of Count/8; player p's NPC takes band p+1 (offset by its id),
        /// or band p where band p+1 would reach the last name. Every NPC of a 10-player match (and so
        /// of an 8-player one: ids 10001 + player, as the server stand-in gives them) gets a name of its own.
        /// </summary>
        [Fact]
        public void NPC_names_come_from_each_players_band()
        {
            var names = Names;
            int w = names.Count / 8;
            var got = new List<string>();
            for (int pid = 0; pid < 10; pid++)
            {
                int id = 10001 + pid;
                string name = ConfigManager.GetNPCName(pid, id);
                int band = w * (pid + 2) >= names.Count - 1 ? pid : pid + 1;
                Assert.Equal(names[w * band + id % w], name);
                got.Add(name);
            }
            Assert.DoesNotContain("", got);
            Assert.Equal(10, got.Distinct().Count());
        }

        [Fact]
        public void Animation_types_are_split_once_and_cached()
        {
            var first = ConfigManager.GetAnimationType(1050);
            Assert.Equal(new[] { "5", "4" }, first);
            Assert.Same(first, ConfigManager.GetAnimationType(1050));
            Assert.Equal(new[] { ActionHandleType.Shoot.ToString() }, ConfigManager.GetAnimationType(1010));
            Assert.Null(ConfigManager.GetAnimationType(4242));
        }

        [Theory]
        [InlineData(SceneMgr.MATCH)]
        [InlineData(SceneMgr.MATCH1)]
        public void Camera_settings_of_each_match_scene_are_the_written_defaults(string scene)
        {
            var cfg = GameCfg.GameConfig.camera.GetSceneCfg(scene);
            var d = new Game.MatchCameraManager();
            Assert.Equal(new Vector2(33.2f, 46.2f), cfg.GetSceneF2("size"));
            Assert.Equal(60f, cfg.GetSceneF1("fov"));
            Assert.Equal(d.CameraRect, cfg.GetSceneF4("camrect"));
            Assert.Equal(d.originPos, cfg.GetSceneF3("oripos"));
            Assert.Equal(d.originR, cfg.GetSceneF3("orirot"));
            var singles = new Dictionary<string, float>
            {
                ["deltax"] = d.deltaX, ["startx"] = d.StartX, ["deltaz"] = d.deltaZ, ["startz"] = d.StartZ, ["minrz"] = d.MinRZ,
                ["za"] = d.Za, ["zb"] = d.Zb, ["xa"] = d.Xa, ["xb"] = d.Xb, ["zmax"] = d.Zmax, ["zmin"] = d.Zmin,
                ["xmax"] = d.Xmax, ["xmin"] = d.Xmin, ["xspeed"] = d.xspeed, ["yspeed"] = d.yspeed,
            };
            foreach (var kv in singles) Assert.True(kv.Value == cfg.GetSceneF1(kv.Key), kv.Key);
        }

        /// <summary>On a device whose culture writes a decimal comma, the tables' numbers read the same.</summary>
        [Fact]
        public void Decimal_numbers_read_the_same_under_a_decimal_comma_culture()
        {
            var was = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                var cfg = GameCfg.GameConfig.camera.GetSceneCfg(SceneMgr.MATCH);
                Assert.Equal(new Vector2(33.2f, 46.2f), cfg.GetSceneF2("size"));
                Assert.Equal(0.15f, cfg.GetSceneF1("deltax"));
                var doc = new XmlDocument();
                doc.LoadXml(((TextAsset)Resources.Load("config/RoleSmallAttrConfig")).text.Replace("endurance=\"51\"", "endurance=\"51.5\""));
                var small = new RoleSmallAttrConfig();
                small.Parse(doc.SelectSingleNode("Config"));
                Assert.Equal(51.5f, small.GetList()[0].endurance);
            }
            finally
            {
                CultureInfo.CurrentCulture = was;
            }
        }
    }
}
