using System;
using System.Linq;
using Game.Cameras;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The five test scenes (src/Resources/Scenes/Test*.view), opened as the player's `scene NAME`
    /// opens them: TestBall through the player itself, the others in-process (Host.OpenScene and
    /// Host.Frame), where the positions that the player's screen cannot show are read.
    /// </summary>
    [Collection("Engine")]
    public class TestSceneTests
    {
        public TestSceneTests()
        {
            Host.Reset();
        }

        static void Frames(int n, Action each = null)
        {
            for (int i = 0; i < n; i++)
            {
                each?.Invoke();
                Host.Frame();
            }
        }

        static void Near(Vector3 expected, Vector3 actual, float eps = 1e-3f) => MotionPhysicsTests.Near(expected, actual, eps);

        [Fact]
        public void TestBall_bounces_off_the_pitch_walls_in_the_player()
        {
            using (var p = new PlayerProcess())
            {
                p.Send("scene TestBall");
                // From the middle at 150 m/s: the far wall after 0.1 s, back across at 45 m/s.
                p.WaitFor(@"^collided\.\.\.$", 5);
                p.WaitFor(@"^collided\.\.\.$", 5);
                Assert.Equal(0, p.Stop());
                Assert.DoesNotContain(p.Lines, l => l.Contains("Exception"));
            }
        }

        [Fact]
        public void TestScene_sets_the_frame_rate()
        {
            Application.targetFrameRate = 60;
            Host.OpenScene("TestScene");
            Host.Frame();
            Assert.Equal(30, Application.targetFrameRate);
        }

        [Fact]
        public void TestCamera_sets_up_MCamera0_mirrored_and_follows_the_player_and_ball()
        {
            Host.OpenScene("TestCamera");
            Host.Frame();
            Transform player = GameObject.Find("Player").transform, ball = GameObject.Find("Ball").transform;
            MCamera0 cam = GameObject.Find("Camera").GetComponent<MCamera0>();
            Near(new Vector3(16.5f, 9.5f, -8), cam.originPos);
            Near(new Vector3(30, 360, 0), cam.originR);
            Near(new Vector3(-26, 5, 0), new Vector3(cam.Zmin, cam.Zmax));
            Near(new Vector3(-5, 14, 0), new Vector3(cam.Xmin, cam.Xmax));
            Assert.Same(player, cam.player);

            // The pair runs across the field; the camera keeps the player inside its rect.
            Vector3 before = default(Vector3);
            foreach (float x in new[] { 10f, 0f })
            {
                Frames(150, () =>
                {
                    Vector3 to = new Vector3(x, 0, 20) - player.position;
                    player.position += to.magnitude < 0.2f ? to : to.normalized * 0.2f;
                    ball.position = player.position + new Vector3(1, 0, 2);
                });
                Vector3 seen = cam.Cam.WorldToViewportPoint(player.position);
                Assert.InRange(seen.x, cam.CameraRect.xMin - 0.16f, cam.CameraRect.xMax + 0.16f);
                Assert.InRange(seen.y, cam.CameraRect.yMin - 0.16f, cam.CameraRect.yMax + 0.16f);
                // Looking down the field (+z) at 30 degrees, from behind the player.
                Near(new Vector3(0, -0.5f, 0.866f), cam.transform.forward, 0.01f);
                Assert.True(cam.transform.position.z < player.position.z);
                if (x == 0f) Assert.True(cam.transform.position.x < before.x - 5, before + " then " + cam.transform.position);
                before = cam.transform.position;
            }
            Assert.Equal(0, Host.ErrorCount);
        }

        [Fact]
        public void TestReplayCamera_steps_the_controller_that_cuts_by_the_ball_zone()
        {
            MatchUtil.FieldSize = new Vector2(33.2f, 46.2f);
            Host.OpenScene("TestReplayCamera");
            Host.Frame();
            Transform ball = GameObject.Find("Ball").transform;
            Func<string> active = () => Host.AllActive().Select(a => a.go.name).Single(n => n.StartsWith("_Camera_"));

            // The ball in the middle zone: the follow camera, snapped to the goal pose from the ball.
            Assert.Equal("_Camera_4", active());
            Transform follow = GameObject.Find("_Camera_4").transform;
            float side = Singleton<MatchData>.Instance.IsHome ? -1 : 1;
            Near(ball.position + new Vector3(0, 6.7f, 12.83f * side), follow.position);

            // Into the near zone: the cut waits out the 2 s hold, then the look-at camera.
            ball.position = new Vector3(16.6f, 0, 2);
            Frames(50);
            Assert.Equal("_Camera_4", active());
            Frames(15);
            Assert.Equal("_Camera_1", active());
            Transform look = GameObject.Find("_Camera_1").transform;
            Near((ball.position - look.position).normalized, look.forward);

            // It turns after the ball as it rolls within the zone.
            Frames(60, () => ball.position += new Vector3(0.1f, 0, 0));
            Assert.Equal("_Camera_1", active());
            Vector3 toBall = (ball.position - look.position).normalized;
            Assert.True(Vector3.Angle(look.forward, toBall) < 5, "off by " + Vector3.Angle(look.forward, toBall));
            Assert.Equal(0, Host.ErrorCount);
        }

        [Fact]
        public void TestAnimationPlayer_takes_root_motion_and_mirrors_the_bones_of_mirrored_states()
        {
            Host.OpenScene("TestAnimationPlayer");
            Host.Frame();
            Transform model = GameObject.Find("Player").transform;
            Animator animator = model.GetComponent<Animator>();
            Transform ballJoint = model.Find("Bone001"), movementJoint = model.Find("Bone002");

            foreach (string state in new[] { "1011", "1010", "4242" })
            {
                // As the clip would: the root moves on and the bones are posed.
                Vector3 root = model.position + new Vector3(2, 0, 1);
                animator.rootPosition = root;
                animator.rootRotation = Quaternion.Euler(0, 90, 0);
                animator.Play(state);
                ballJoint.localPosition = new Vector3(0.3f, 1, 0.5f);
                movementJoint.localPosition = new Vector3(0.2f, 0, 0);
                movementJoint.localRotation = Quaternion.Euler(0, 30, 0);

                Host.Frame();

                Near(root, model.position);
                Near(new Vector3(0, 90, 0), model.eulerAngles, 0.01f);
                float flip = state == "1011" ? -1 : 1;
                Near(model.TransformPoint(new Vector3(0.3f * flip, 1, 0.5f)), ballJoint.position);
                Near(model.TransformPoint(new Vector3(0.2f * flip, 0, 0)), movementJoint.position);
                Assert.Equal(state == "1011" ? 150 : 30, movementJoint.localEulerAngles.y, 1);
            }
            Assert.Equal(0, Host.ErrorCount);
        }
    }
}
