/*
 * Each test builds a small object tree on the host, drives it with Host.Send messages or
 * Host.Frame steps, and reads label text or CrossPlatformInputManager state. The constructor and
 * Dispose both reset the host, so objects and singletons such as MatchData and the event
 * dispatcher start fresh for each test. Child builds the hierarchy, MatchNode binds labels to a
 * MatchUINode through InitListen, and RunSeconds turns a duration into whole frames.
 */
using System;
using Game;
using UnityEngine;
using UnityEngine.Hosting;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The UI framework's rules, run on the engine stand-in: UIRefrence lookups, the match clock and
    /// score text, the virtual joystick and buttons, and the count-down that starts the match.
    /// </summary>
    [Collection("Engine")]
    public class UiFrameworkTests : IDisposable
    {
        public UiFrameworkTests()
        {
            Host.Reset();
        }

        public void Dispose()
        {
            Host.Reset();
        }

        static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.SetActive(active);
            return go;
        }

        static void RunSeconds(float seconds)
        {
            // Rounds up, so a part frame counts as a whole one; if a frame were 0.02 s, 1.5 s
            // would give 75 frames.
            int frames = (int)Math.Ceiling(seconds / Host.FrameSeconds);
            for (int i = 0; i < frames; i++)
                Host.Frame();
        }

        /// <summary>A screen root with a UIRefrence and the given labels under it.</summary>
        static MatchUINode MatchNode(GameObject root, params string[] labels)
        {
            // The labels must exist before InitListen, which is where the node looks them up.
            root.AddComponent<UIRefrence>();
            foreach (var name in labels)
                Child(root, name).AddComponent<UILabel>();
            var node = new MatchUINode();
            node.InitListen(root.transform);
            return node;
        }

        // ---- UIRefrence ----

        [Fact]
        public void Refrence_FindsNestedAndInactiveObjectsAsGameObjectTransformOrComponent_FirstDepthFirst()
        {
            var root = new GameObject("Screen");
            var refs = root.AddComponent<UIRefrence>();
            // Label_Deep sits under an inactive Group two levels down, and a second Label_Deep is
            // added later directly under the root.
            var hidden = Child(Child(root, "Panel"), "Group", false);
            var label = Child(hidden, "Label_Deep").AddComponent<UILabel>();
            Child(root, "Label_Deep");

            // The nested, earlier-created match wins over the shallower one. The same object is
            // returned whether it is asked for as a GameObject, a Transform or a component.
            Assert.Same(label.gameObject, refs.GetRefrence<GameObject>("Label_Deep"));
            Assert.Same(label.transform, refs.GetRefrence<Transform>("Label_Deep"));
            Assert.Same(label, refs.GetRefrence<UILabel>("Label_Deep"));
            Assert.Same(hidden, refs.GetRefrence<GameObject>("Group"));
            // Both an unknown name and a component type that the named object lacks give null.
            Assert.Null(refs.GetRefrence<GameObject>("Nothing"));
            Assert.Null(refs.GetRefrence<UISprite>("Panel"));
        }

        // ---- UITimeScore ----

        [Fact]
        public void TimeScore_ShowsTheMatchTimeCountingUpAndOwnGoalsFirst()
        {
            var node = MatchNode(new GameObject("UIMatch"), "Label_Time", "Label_Score", "Label_SelfTeam", "Label_OponentTeam");
            var data = Singleton<MatchData>.Instance;
            // Away side: the own team's goals come first, so with 3 home and 1 away goals the
            // score reads "1 : 3" and the own label is the away one.
            data.IsHome = false;
            data.HomeTeam.goal = 3;
            data.AwayTeam.goal = 1;
            var timescore = new UITimeScore(node);

            MatchTimer.instance.RealTime = 0;
            timescore.Reset();
            Assert.Equal("00:00", node.Label_Time.text);
            Assert.Equal("1 : 3", node.Label_Score.text);
            Assert.Equal("客队", node.Label_SelfTeam.text);
            Assert.Equal("主队", node.Label_OponentTeam.text);

            // Read as milliseconds and truncated: 125999 gives 125 s, shown as 02:05.
            MatchTimer.instance.RealTime = 125999;
            timescore.Update();
            Assert.Equal("02:05", node.Label_Time.text);

            // A negative time shows as 00:00. Update re-reads IsHome, so the score order swaps to
            // "3 : 1".
            MatchTimer.instance.RealTime = -500;
            data.IsHome = true;
            timescore.Update();
            Assert.Equal("00:00", node.Label_Time.text);
            Assert.Equal("3 : 1", node.Label_Score.text);
        }

        // ---- virtual input ----

        [Fact]
        public void Joystick_DragSetsAxesOverTheRadius_ClampedToTheCircle_AndReleaseZeroes()
        {
            var stick = new GameObject("JoyStickFix");
            stick.AddComponent<NGUIJoystickFix>();

            Host.Send(stick, "OnPress", true);
            // Drags add up from the press: (30,0) then (20,-25) gives (50,-25), read over a radius
            // of 100 as 0.5 and -0.25.
            Host.Send(stick, "OnDrag", new Vector2(30, 0));
            Host.Send(stick, "OnDrag", new Vector2(20, -25));
            Assert.Equal(0.5f, CrossPlatformInputManager.GetAxis("Horizontal"), 4);
            Assert.Equal(-0.25f, CrossPlatformInputManager.GetAxis("Vertical"), 4);

            // The sum is now (0,300), cut to the circle, so vertical stays at 1.
            Host.Send(stick, "OnDrag", new Vector2(-50, 325));
            Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"), 4);
            Assert.Equal(1f, CrossPlatformInputManager.GetAxis("Vertical"), 4);

            Host.Send(stick, "OnPress", false);
            Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"));
            Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Vertical"));

            // A new press starts the sum again from zero, so (-40,0) alone reads -0.4.
            Host.Send(stick, "OnPress", true);
            Host.Send(stick, "OnDrag", new Vector2(-40, 0));
            Assert.Equal(-0.4f, CrossPlatformInputManager.GetAxis("Horizontal"), 4);
            Host.Send(stick, "OnDragEnd");
            Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"));
        }

        [Fact]
        public void Button_WithoutStrengthAPressIsATap_ReleasedTheFrameAfter()
        {
            var button = new GameObject("Button_Button2").AddComponent<NGUIButtonHandler>();
            button.Name = "Action2";
            // With CanStrenth off, a press is a tap: down on the next frame, up on the frame
            // after, never held.
            button.CanStrenth = false;

            Host.Send(button.gameObject, "OnPress", true);
            Host.Frame();
            Assert.True(CrossPlatformInputManager.GetButtonDown("Action2"));
            Assert.False(CrossPlatformInputManager.GetButtonUp("Action2"));
            Host.Frame();
            Assert.True(CrossPlatformInputManager.GetButtonUp("Action2"));
            Assert.False(CrossPlatformInputManager.GetButton("Action2"));

            // The finger's later release sends nothing more.
            Host.Send(button.gameObject, "OnPress", false);
            // No second up event from the real release.
            Host.Frame();
            Assert.False(CrossPlatformInputManager.GetButtonUp("Action2"));
        }

        // ---- UIStartCountdown ----

        [Fact]
        public void Countdown_ShowsEachSecondThenHidesAndStartsTheMatchOnce()
        {
            new GameObject("Audio").AddComponent<AudioManager>();
            var root = new GameObject("UIMatch");
            var start = Child(root, "GameObj_MatchStart");
            Child(start, "GameObj_CountDown").AddComponent<UILabel>();
            var node = MatchNode(root);
            var countdown = new UIStartCountdown(node, root.AddComponent<BaseUI>());
            var label = node.GameObj_CountDown.GetComponent<UILabel>();
            int started = 0;
            MatchEventDispatcher.CommonEvent onStart = d => started++;
            // Counts StartMatch events. The handler is detached in finally, so the shared
            // dispatcher keeps nothing for later tests.
            Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.StartMatch, onStart);
            try
            {
                Assert.False(start.activeSelf);
                // Started, then replaced after 1.5 s; the new count shows "2" at once.
                countdown.StartCountdown(5, false);
                RunSeconds(1.5f);
                // A new count-down replaces the running one.
                countdown.StartCountdown(2, true);
                Assert.True(start.activeSelf);
                Assert.Equal("2", label.text);

                // 1.5 s into the new count shows "1", and the match has not started yet.
                RunSeconds(1.5f);
                Assert.Equal("1", label.text);
                Assert.Equal(0, started);

                // At 2.5 s the panel hides and the match starts once.
                RunSeconds(1f);
                Assert.False(start.activeSelf);
                Assert.Equal(1, started);

                // 9 s after the first count-down began, its 5 s have long passed, yet no second
                // start came, so the replaced count stopped and did not run on.
                RunSeconds(5f);
                Assert.Equal(1, started);
            }
            finally
            {
                Singleton<MatchEventDispatcher>.Instance.DetachEvent(MatchEventKey.StartMatch, onStart);
            }
        }
    }
}
