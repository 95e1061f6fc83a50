using System;
using System.Linq;
using System.Xml.Linq;
using message;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the role centre rests on, in-process on the engine stand-in: the attribute lookups,
    /// the hexagon values from them, and the dot paging of the roles and of the record pages. The
    /// screens are made as UIManager makes them; the server's replies are handed over as GameModule
    /// hands them (there is no server here).
    /// </summary>
    [Collection("Engine")]
    public class RoleCentreTests : IDisposable
    {
        static RoleCentreTests()
        {
            GameCfg.GameConfig.Load();
        }

        public RoleCentreTests()
        {
            // Reset comes first, so objects left by a previous test are gone before the root,
            // audio and GameCenter are made again.
            Host.Reset();
            var ui = Singleton<UIManager>.Instance;
            ui.UIRoot = new GameObject("Anchor");
            ui.Init();
            new GameObject("Audio").AddComponent<AudioManager>();
            // A GameCenter that never wakes: the screens' requests cannot start, as no server runs.
            var holder = new GameObject("GameCenter");
            holder.SetActive(false);
            GameCenter.instance = holder.AddComponent<GameCenter>();
            // The role-list reply as GameModule holds it, built from the same Roles as the job
            // tests; ids are widened to ulong for role_id.
            var list = new m_view_role_list_toc();
            foreach (var (id, pos, lv, exp) in RoleCentreJobTests.Roles)
                list.list.Add(new m_view_role_list_toc.m_role_info_item { role_id = (ulong)id, pos = pos, level = lv, exp = exp });
            Singleton<GameModule>.Instance.m_viewRoleList = list;
        }

        public void Dispose()
        {
            // Closes any attribute or record panel a test opened through UIManager before the host
            // is reset.
            Singleton<UIManager>.Instance.CloseUI<UIRoleCenterAttr>();
            Singleton<UIManager>.Instance.CloseUI<UIRoleCenterRecord>();
            Host.Reset();
        }

        /// <summary>
        /// Instantiates the centre prefab, adds the UIRoleCenter script and hands it the role list
        /// as if the ViewRoleList reply had just arrived.
        /// </summary>
        static UIRoleCenter OpenCentre()
        {
            var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ui/uirolecenter"));
            var centre = go.AddComponent<UIRoleCenter>();
            centre.InfoUpdate(MsgType.ViewRoleList);
            return centre;
        }

        /// <summary>
        /// Looks a named object up in a screen's UIRefrence table.
        /// </summary>
        static GameObject Find(Component screen, string name) => screen.GetComponent<UIRefrence>().GetRefrence<GameObject>(name);

        /// <summary>A tap, then a quarter second of frames (past the buttons' 0.2 s cool-down).</summary>
        static void Click(GameObject button)
        {
            UICamera.Click(button);
            // Frames to run are 0.25 s over the frame length, rounded up; with a 0.1 s frame, 2.5
            // becomes 3.
            for (int i = 0; i < (int)Math.Ceiling(0.25f / Host.FrameSeconds); i++) Host.Frame();
        }

        /// <summary>
        /// Returns which of GameObj_Dark_0 to 2 is the parent of the highlight; Single fails unless
        /// exactly one dot matches.
        /// </summary>
        static int LitDot(Component screen)
        {
            var parent = Find(screen, "GameObj_HighLight").transform.parent.gameObject;
            return Enumerable.Range(0, 3).Single(i => Find(screen, "GameObj_Dark_" + i) == parent);
        }

        /// <summary>The shown model's index under Trans_Role, or -1 when none is shown.</summary>
        static int ShownModel(UIRoleCenter centre)
        {
            // At most one child of Trans_Role may be active, and the index of that child is the
            // role shown.
            var role = Find(centre, "Trans_Role").transform;
            var shown = Enumerable.Range(0, role.childCount).Where(i => role.GetChild(i).gameObject.activeSelf).ToList();
            Assert.True(shown.Count <= 1);
            return shown.Count == 0 ? -1 : shown[0];
        }

        static void AssertShows(UIRoleCenter centre, int i)
        {
            var (_, pos, lv, _) = RoleCentreJobTests.Roles[i];
            Assert.Equal(i, LitDot(centre));
            Assert.Equal(i, ShownModel(centre));
            Assert.Equal("Lv." + lv, Find(centre, "Label_Lv").GetComponent<UILabel>().text);
            // The six corners, clockwise from 60°, lie at the attribute over 150 from the centre.
            var big = ConfigManager.GetBigAttr(pos, lv);
            // Corner k+1 of the mesh is expected to hold want[k], in the order attack, power,
            // defend, pass, dribbling, speed.
            float[] want = { big.attack, big.power, big.defend, big.pass, big.dribbling, big.speed };
            var hexagon = Find(centre, "Trans_MapRoot").transform.GetChild(0).gameObject;
            Assert.True(hexagon.activeSelf);
            var v = hexagon.GetComponent<MeshFilter>().mesh.vertices;
            // Vertex 0 is the hexagon's centre at the origin. Each corner lies at its attribute
            // over 150, so 75 gives 0.5, compared to three decimals.
            Assert.Equal(Vector3.zero, v[0]);
            for (int k = 0; k < 6; k++)
                Assert.Equal(want[k] / 150.0, v[k + 1].magnitude, 3);
            // The outline ring follows the same corners.
            var line = hexagon.transform.Find("Line").GetComponent<MeshFilter>().mesh.vertices;
            for (int k = 0; k < 6; k++)
                Assert.Equal(v[k + 1], line[k]);
        }

        [Fact]
        public void Attribute_lookups_give_the_table_row_of_a_position_and_level_or_null()
        {
            // N converts an attribute to int; the explicit XAttribute conversion throws when the
            // attribute is missing.
            int N(XElement e, string a) => (int)e.Attribute(a);

            // Positions 1 to 4 and levels 1 to 10 are compared row by row. The values outside that
            // range, checked after the loop, must all give null.
            for (int pos = 1; pos <= 4; pos++)
            {
                var attr = RoleCentreJobTests.Row("RoleAttrConfig", e => N(e, "Pos") == pos);
                var got = ConfigManager.GetRoleAttrConfigById(pos);
                Assert.Equal(((string)attr.Attribute("Name"), N(attr, "Height"), (string)attr.Attribute("GoodAt")), (got.Name, got.Height, got.GoodAt));
                for (int lv = 1; lv <= 10; lv++)
                {
                    var b = RoleCentreJobTests.Row("RoleBigAttrConfig", e => N(e, "pos") == pos && N(e, "level") == lv);
                    var big = ConfigManager.GetBigAttr(pos, lv);
                    Assert.Equal(new[] { "attack", "power", "defend", "pass", "dribbling", "speed" }.Select(a => (float)N(b, a)),
                        new[] { big.attack, big.power, big.defend, big.pass, big.dribbling, big.speed });
                    var s = RoleCentreJobTests.Row("RoleSmallAttrConfig", e => N(e, "pos") == pos && N(e, "level") == lv);
                    var small = ConfigManager.GetSmallAttr(pos, lv);
                    // Speed and marker are compared after a cast to int, while shootTec is
                    // compared as it is.
                    Assert.Equal((N(s, "speed"), N(s, "marker"), N(s, "shootTec")), ((int)small.speed, (int)small.marker, small.shootTec));
                }
            }
            Assert.Null(ConfigManager.GetRoleAttrConfigById(5));
            Assert.Null(ConfigManager.GetBigAttr(1, 11));
            Assert.Null(ConfigManager.GetBigAttr(0, 1));
            Assert.Null(ConfigManager.GetSmallAttr(1, 0));
            Assert.Null(ConfigManager.GetSmallAttr(9, 1));
        }

        [Fact]
        public void Arrows_page_the_roles_over_three_dots_with_wrap_each_with_its_model_and_hexagon()
        {
            var centre = OpenCentre();
            AssertShows(centre, 0);
            // The role camera draws into the model's picture; dragging the picture spins the model
            // (half a degree a pixel), and a page change turns it back to its starting yaw.
            var picture = Find(centre, "Texture_Role");
            var role = Find(centre, "Trans_Role").transform;
            Host.Frame();
            // Assert.Same requires the picture to show the very texture object the role camera
            // renders into.
            Assert.Same(Find(centre, "RoleCamera").GetComponent<Camera>().targetTexture, picture.GetComponent<UITexture>().mainTexture);
            UICamera.Drag(picture, new Vector2(100, 0));
            // A 100-pixel drag at half a degree per pixel turns the yaw from 188 down by 50, to
            // 138.
            Assert.Equal(188.0 - 50, role.localEulerAngles.y, 2);
            var right = Find(centre, "Button_RightArrow");
            var left = Find(centre, "Button_LeftArrow");
            // Right steps 0, 1, 2 and wraps to 0; left wraps to 2 and steps back to 0. Each page
            // change resets the yaw to 188.
            foreach (var (button, page) in new[] { (right, 1), (right, 2), (right, 0), (left, 2), (left, 1), (left, 0) })
            {
                Click(button);
                AssertShows(centre, page);
                Assert.Equal(188.0, role.localEulerAngles.y, 2);
            }
        }

        [Fact]
        public void Panels_hide_the_model_until_closed_and_record_pages_follow_arrows_and_swipes()
        {
            var centre = OpenCentre();
            Click(Find(centre, "Button_RightArrow"));
            // The attributes panel, opened on role 1, hides every model and fills its labels from
            // the small attributes of position 2, level 10. Closing it shows model 1 again and
            // removes the panel.
            Click(Find(centre, "Button_RoleAttr"));
            var attr = Singleton<UIManager>.Instance.GetUI<UIRoleCenterAttr>();
            Assert.Equal(-1, ShownModel(centre));
            Assert.Equal(ConfigManager.GetSmallAttr(2, 10).speed.ToString(), Find(attr, "Label_Speed").GetComponent<UILabel>().text);
            Click(Find(attr, "Button_Close"));
            Assert.Equal(1, ShownModel(centre));
            Assert.Null(Singleton<UIManager>.Instance.GetUI<UIRoleCenterAttr>());

            // The record reply, as GameModule hands it to the centre.
            var stat = new m_view_role_statistic_toc();
            // 8 matches with 3 wins in the week record give 3*100/8 = 37.5%, shown on the second
            // page, Item_1.
            stat.week_record.match_count = 8;
            stat.week_record.wins = 3;
            Singleton<GameModule>.Instance.m_viewRoleStatistic = stat;
            centre.InfoUpdate(MsgType.ViewRoleStatistic);
            var record = Singleton<UIManager>.Instance.GetUI<UIRoleCenterRecord>();
            Assert.Equal(-1, ShownModel(centre));
            Assert.Equal("37.5%", Find(Find(record, "Item_1_RoleCenterRecordItem").transform, "Label_WinRat").GetComponent<UILabel>().text);

            var view = Find(record, "ScrollView_Item");
            // Page i is centred when dot i is lit, the view has moved left by 810 per page, and
            // its clip offset has moved right by the same amount. Page 2, for instance, sits at x
            // -1620 with offset 1620.
            void Page(int i)
            {
                Assert.Equal(i, LitDot(record));
                Assert.Equal(-810f * i, view.transform.localPosition.x);
                Assert.Equal(810f * i, view.GetComponent<UIPanel>().clipOffset.x);
            }
            Page(0);
            var right = Find(record, "Button_RightArrow");
            var left = Find(record, "Button_LeftArrow");
            // From page 0, left wraps to 2; right then wraps to 0 and steps through 1 and 2 back
            // to 0.
            foreach (var (button, page) in new[] { (left, 2), (right, 0), (right, 1), (right, 2), (right, 0) })
            {
                Click(button);
                Page(page);
            }
            // A swipe of most of a page centres the next page; the arrows step on from it.
            UICamera.Drag(Find(record, "Item_0_RoleCenterRecordItem"), new Vector2(-600, 0));
            Page(1);
            Click(right);
            Page(2);
            // A 300-pixel swipe right, less than most of a page, leaves page 2 centred.
            UICamera.Drag(Find(record, "Item_2_RoleCenterRecordItem"), new Vector2(300, 0));
            Page(2);

            // Closing the records shows model 1 again and removes the panel.
            Click(Find(record, "Button_Close"));
            Assert.Equal(1, ShownModel(centre));
            Assert.Null(Singleton<UIManager>.Instance.GetUI<UIRoleCenterRecord>());
        }
    }
}
