/*
 * Checks the motion planner, the pitch collision walls, ball prediction and animation table
 * parsing by calling them directly and comparing results with hand-computed values within a small
 * tolerance. The first class builds plans from a minimal entity and samples them at absolute times
 * through PredictMotion. It also fires short segments at each wall from inside, from behind, above
 * and beside it. The second class drives a ball component and a MatchPlayer frame by frame through
 * Host, which is reset before each test. It counts bounces from captured console output and checks
 * the player's transform against the positions its plans should give on the match clock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Game;
using GCore;
using RennoTro;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of the motion plans, the pitch walls, the ball's flight and the animation table's
    /// parsing.
    /// </summary>
    public class MotionPhysicsTests
    {
        const float PI = (float)Math.PI;

        /// <summary>
        /// Minimal IEntity whose position, facing and velocity are set directly, so a plan's start
        /// state is known exactly.
        /// </summary>
        class Entity : IEntity
        {
            public Vector3 Pos, Facing, Vel;
            public Vector3 GetPosition() { return Pos; }
            public Vector3 GetFacing() { return Facing; }
            public Vector3 GetVelocity() { return Vel; }
        }

        /// <summary>
        /// Passes when the length of the difference vector is under eps, so one tolerance covers
        /// all three axes together.
        /// </summary>
        internal static void Near(Vector3 expected, Vector3 actual, float eps = 1e-3f)
        {
            Assert.True((expected - actual).magnitude < eps, "expected " + expected + ", got " + actual);
        }

        internal static void Near(float expected, float actual, float eps = 1e-3f)
        {
            Assert.True(Math.Abs(expected - actual) < eps, "expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// Samples a plan at an absolute time in seconds, the same clock the plan's start time is
        /// given on.
        /// </summary>
        static SpatialAttributes At(MotionPlan plan, float seconds)
        {
            SpatialAttributes sa;
            plan.PredictMotion(out sa, new TimeAbs(seconds));
            return sa;
        }

        [Fact]
        public void LocomotionPlanRunsFromTheOwnerToTheTargetAndHolds()
        {
            Entity owner = new Entity { Pos = Vector3.zero, Facing = new Vector3(0, 0, 1), Vel = Vector3.zero };
            // The plan starts at t = 1 from the owner at the origin facing +Z, and ends at (10, 0,
            // 0) facing +X with velocity (5, 0, 0).
            MotionPlan plan = MotionPlanner.instance.GetLocomotionPlan(new TimeAbs(1f), owner,
                MotionTypeConst.MotionType.LINEAR_LERP, new Vector3(10, 0, 0), new Vector3(1, 0, 0), new Vector3(5, 0, 0));

            // No duration yet: the end state at once.
            Near(new Vector3(10, 0, 0), At(plan, 1f).position);

            // With a 2 s duration, t = 2 is halfway. Position lerps to 5 and velocity from 0 to
            // 2.5. Facing lies between +Z and +X, normalised to (0.7071, 0, 0.7071).
            plan.GetMotion(0).SetDuration(2f);
            SpatialAttributes half = At(plan, 2f);
            Near(new Vector3(5, 0, 0), half.position);
            Near(new Vector3(2.5f, 0, 0), half.velocity);
            Near(new Vector3(0.7071f, 0, 0.7071f), half.facing);

            // Before the start (0.5 < 1) the plan gives its start position, and long after the end
            // it gives the full end state.
            Near(Vector3.zero, At(plan, 0.5f).position);
            SpatialAttributes late = At(plan, 60f);
            Near(new Vector3(10, 0, 0), late.position);
            Near(new Vector3(1, 0, 0), late.facing);
            Near(new Vector3(5, 0, 0), late.velocity);
            // Each prediction returns a new instance rather than a shared one.
            Assert.NotSame(late, At(plan, 60f));
        }

        [Fact]
        public void RetargetedPlanTurnsTheShortWayRound()
        {
            Entity owner = new Entity { Pos = Vector3.zero, Facing = new Vector3(0, 0, 1), Vel = Vector3.zero };
            MotionPlan plan = MotionPlanner.instance.GetLocomotionPlan(new TimeAbs(0f), owner,
                MotionTypeConst.MotionType.LINEAR_LERP, Vector3.zero, new Vector3(0, 0, 1), Vector3.zero);

            // As MatchPlayer retargets: new start time, start and end states, duration.
            plan.SetStartGameTime(new TimeAbs(10f));
            // Start facing is at 170° and end facing at -170°. The gap is 340° one way but only
            // 20° across 180°.
            plan.GetMotion(0).SetStartSpatialAttribute(new Vector3(2, 0, 0), MathUnity.AngleToVector2D(170 * PI / 180), Vector3.zero);
            plan.GetMotion(0).SetEndSpatialAttribute(new Vector3(2, 0, 4), MathUnity.AngleToVector2D(-170 * PI / 180), Vector3.zero);
            plan.GetMotion(0).SetDuration(0.4f);

            // At 10.1 s, a quarter of the 0.4 s duration, the angle is 170 + 5 = 175° rather than
            // heading back toward 0°. At 10.2 s it reaches 180°, which is (0, 0, -1), while the
            // position is the midpoint (2, 0, 2).
            Near(175 * PI / 180, MathUnity.Vector2DToAngle(At(plan, 10.1f).facing));
            Near(new Vector3(0, 0, -1), At(plan, 10.2f).facing);
            Near(new Vector3(2, 0, 2), At(plan, 10.2f).position);
        }

        [Fact]
        public void PitchWallsAreHitFromInsideOnlyAndWithinTheirArea()
        {
            MatchContextData context = new MatchContextData();
            context.initPitchCollision();
            // The walls in MatchContextData's order: x = 0, z = 50, x = 30, z = 0.
            Vector3[] onWall = { new Vector3(0, 1, 25), new Vector3(15, 1, 50), new Vector3(30, 1, 25), new Vector3(15, 1, 0) };
            // The unit normal pointing into the pitch for each wall, in the same order as onWall.
            Vector3[] inward = { new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(-1, 0, 0), new Vector3(0, 0, 1) };
            // Shifts that move a point past the end of each wall: z 25 + 30 = 55 > 50, or x 15 +
            // 20 = 35 > 30.
            Vector3[] along = { new Vector3(0, 0, 30), new Vector3(20, 0, 0), new Vector3(0, 0, 30), new Vector3(20, 0, 0) };

            for (int i = 0; i < 4; i++)
            {
                CollisionPlane wall = context.pitchCollision[i];
                // The segment runs from 2 m inside to 1 m behind the wall, so it crosses exactly
                // at onWall.
                Vector3 inside = onWall[i] + inward[i] * 2;
                Vector3 outside = onWall[i] - inward[i];
                Vector3 hitPos, normal;
                float friction;
                bool hit;

                wall.IsCollided(inside, outside, out hitPos, out normal, out friction, out hit);
                Assert.True(hit, "wall " + i);
                Near(onWall[i], hitPos);
                Near(inward[i], normal);
                Near(0.3f, friction);

                // The same crossing from outside to inside is not a hit, so walls are one-sided.
                wall.IsCollided(outside, inside, out hitPos, out normal, out friction, out hit);
                Assert.False(hit, "wall " + i + " from behind");
                // A segment moving further inward never reaches the plane.
                wall.IsCollided(inside, inside + inward[i], out hitPos, out normal, out friction, out hit);
                Assert.False(hit, "wall " + i + " moving away");
                // 150 m up, above the wall's height.
                wall.IsCollided(inside + new Vector3(0, 150, 0), outside + new Vector3(0, 150, 0), out hitPos, out normal, out friction, out hit);
                Assert.False(hit, "wall " + i + " above it");
                wall.IsCollided(inside + along[i], outside + along[i], out hitPos, out normal, out friction, out hit);
                Assert.False(hit, "wall " + i + " beside it");
            }
        }

        [Fact]
        public void BallFallsBouncesAndRolls()
        {
            BallPhysics physics = Singleton<BallPhysics>.Instance;
            Vector3 p, v;

            // Free fall for 0.5 s from 5 m gives y = 5 - 0.5·9.8·0.25 = 3.775 and v = -4.9.
            physics.PredictBallState(new Vector3(0, 5, 0), Vector3.zero, 0.5f, out p, out v);
            Near(5 - 4.9f * 0.25f, p.y);
            Near(-4.9f, v.y);

            // Lands after sqrt(2 * 5 / 9.8) s and leaves with 0.6 of its speed.
            float landing = (float)Math.Sqrt(10 / 9.8);
            physics.PredictBallState(new Vector3(0, 5, 0), Vector3.zero, landing + 0.1f, out p, out v);
            // Impact speed is g·t, about 9.9 m/s, scaled by BOUNCE_DAMPING. The extra 0.1 s then
            // costs 0.98 m/s of upward speed and 0.049 m of height.
            float up = 9.8f * landing * BallPhysics.BOUNCE_DAMPING;
            Near(up - 0.98f, v.y, 1e-2f);
            Near(up * 0.1f - 0.049f, p.y, 1e-2f);

            // Rolling: 3 m/s stops after v / a, having gone v² / 2a, and is never turned back.
            physics.PredictBallState(Vector3.zero, new Vector3(3, 0, 0), 5f, out p, out v);
            // The ball starts at 3 m/s with no vertical speed, so the stopping distance is 3² /
            // 2a. The speed must be exactly zero, not slightly negative.
            Near(9f / (2 * BallPhysics.ROLLING_DECELERATION), p.x);
            Assert.Equal(0f, v.magnitude);
        }

        [Fact]
        public void BallStepsDoNotDependOnTheFrameLength()
        {
            BallPhysics physics = Singleton<BallPhysics>.Instance;
            Vector3 p1, v1;
            Vector3 p2 = new Vector3(3, 2, 4), v2 = new Vector3(6, 4, -2);
            // A single 3 s prediction is compared with 90 chained steps of 1/30 s each. The steps
            // must land within 1e-2 of it and never dip below ground in between.
            physics.PredictBallState(p2, v2, 3f, out p1, out v1);
            bool below = false;
            for (int i = 0; i < 90; i++)
            {
                physics.PredictBallState(p2, v2, 1f / 30, out p2, out v2);
                below |= p2.y < 0;
            }
            Assert.False(below);
            Near(p1, p2, 1e-2f);
            Near(v1, v2, 1e-2f);
        }

        [Fact]
        public void AnimationConfigRowsGiveTheirHandleTypes()
        {
            XmlDocument doc = new XmlDocument();
            // A comment node and a row without HandleType check that only element rows count and
            // that a missing attribute reads as an empty string.
            doc.LoadXml("<Config><!-- rows --><Animation ID=\"1010\" HandleType=\"1;4\"/><Animation ID=\"9000\"/></Config>");
            AnimationConfig config = new AnimationConfig();
            config.Parse(doc.SelectSingleNode("Config"));

            Assert.Equal(2, config.GetList().Count);
            Assert.Equal(1010, config.GetList()[0].ID);
            Assert.Equal(new[] { "1", "4" }, config.GetList()[0].HandleType.Split(';'));
            Assert.Equal("", config.GetList()[1].HandleType);

            AnimationConfig empty = new AnimationConfig();
            // A null node leaves the list null rather than empty.
            empty.Parse(null);
            Assert.Null(empty.GetList());
        }
    }

    /// <summary>
    /// The first commit's scripts that use the motion and physics classes, run by the engine
    /// stand-in; alone, since the engine and the console are shared.
    /// </summary>
    [Collection("Engine")]
    public class MotionPhysicsEngineTests
    {
        public MotionPhysicsEngineTests()
        {
            // Host is cleared before each test, so frames, errors and objects from an earlier test
            // do not carry over.
            Host.Reset();
        }

        [Fact]
        public void TestBallBouncesOffThePitchWallsAndStaysInside()
        {
            GameObject ball = new GameObject("Ball");
            // The ball starts at the centre of the 30 by 50 pitch.
            ball.transform.position = new Vector3(15, 0, 25);
            ball.AddComponent<TestBall>();

            // Console output is redirected so the "collided..." lines written during frames can be
            // counted. It is restored in finally even when an assert fails.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                for (float t = 0; t < 20f; t += Host.FrameSeconds)
                {
                    Host.Frame();
                    Vector3 p = ball.transform.position;
                    Assert.True(p.x >= 0 && p.x <= 30 && p.z >= 0 && p.z <= 50 && p.y >= 0, "left the pitch at " + p);
                }
            }
            finally
            {
                Console.SetOut(console);
            }

            // Splitting on the marker gives one more piece than there are occurrences.
            int bounces = log.ToString().Split(new[] { "collided..." }, StringSplitOptions.None).Length - 1;
            Assert.True(bounces >= 3, "bounces " + bounces);
            Assert.Equal(0, Host.ErrorCount);
        }

        [Fact]
        public void MatchPlayerMovesAlongItsPlanAndRetargetsFromWhereItIs()
        {
            GameObject go = new GameObject("Player");
            Animator animator = go.AddComponent<Animator>();
            MatchPlayer player = go.AddComponent<MatchPlayer>();
            // init is non-public, so it is invoked through reflection before any event is given.
            typeof(MatchPlayer).GetMethod("init", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(player, null);
            // The sync interval is 200, which the comments below read as 0.2 s. Zero ping removes
            // any latency offset from the timings.
            MatchTimer.instance.ServerSyncInterval = 200;
            GameData.Instance.ServerPing = 0;

            // At (10, 5) facing +X (angle PI/2, sent x100) running at 5 m/s along x.
            player.SetMovementEvent(new MovementEvent(new message.p_movement_event
            {
                pos_x = 1000, pox_z = 500, angle = 157, vel_x = 500, motion_type = message.MotionType.LinearMove
            }, 1000));
            float t0 = MatchTimer.instance.LastGameTime;
            player.UpdateEvent(t0, 0);

            // The first sample lasts one sync interval (0.2 s) from where the player stands.
            player.UpdateAnimation(t0 + 0.1f, 0);
            // At 0.1 s, half of the 0.2 s segment from the origin to (10, 0, 5), the player is at
            // (5, 0, 2.5). Its facing is halfway from +Z to +X, and Speed is the half-way speed
            // 2.5 divided by 7.
            MotionPhysicsTests.Near(new Vector3(5, 0, 2.5f), go.transform.position);
            MotionPhysicsTests.Near(new Vector3(0.7071f, 0, 0.7071f), go.transform.forward);
            Assert.Equal(Animator.StringToHash("9000"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
            MotionPhysicsTests.Near(2.5f / 7, animator.GetFloat("Speed"));

            // The next sample waits until this segment has played out on the match clock.
            player.SetMovementEvent(new MovementEvent(new message.p_movement_event
            {
                pos_x = 1500, pox_z = 250, angle = 157, vel_x = 500, motion_type = message.MotionType.LinearMove
            }, 1200));
            // The second event arrives before the first segment ends, so the player stays where
            // the first plan put it.
            player.UpdateEvent(t0, 0);
            player.UpdateAnimation(t0 + 0.1f, 0);
            MotionPhysicsTests.Near(new Vector3(5, 0, 2.5f), go.transform.position);

            // Frames are run and the match clock advanced until the first 0.2 s segment has played
            // out.
            while (MatchTimer.instance.LastGameTime < t0 + 0.2f)
            {
                Host.Frame();
                MatchTimer.instance.UpdateTime();
            }
            float t1 = MatchTimer.instance.LastGameTime;
            player.UpdateEvent(t1, 0);
            // From (5, 2.5), where the player was left, toward (15, 2.5) over 0.2 s.
            player.UpdateAnimation(t1 + 0.1f, 0);
            // Halfway from (5, 0, 2.5) to (15, 0, 2.5) gives x = 10. After 5 s the plan holds its
            // end position.
            MotionPhysicsTests.Near(new Vector3(10, 0, 2.5f), go.transform.position);
            player.UpdateAnimation(t1 + 5f, 0);
            MotionPhysicsTests.Near(new Vector3(15, 0, 2.5f), go.transform.position);
        }
    }
}
