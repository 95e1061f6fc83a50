/*
 * Unity component that drives a match frame. While the status is Playing it advances MatchTimer,
 * then runs every player's event, controller and animation updates in that order, steps the ball's
 * events and motion, updates the scene markers and records replay info, all with the same game
 * time and delta; otherwise it updates the out-of-match player. LateUpdate runs the camera manager
 * after all Update calls, so cameras see this frame's positions.
 */
using TsiU;
using UnityEngine;

namespace Game
{
    public class MatchUpdater : MonoBehaviour
    {
        private MatchPlayerManager.MatchPlayerUpdater _eventUpdater;
        private MatchPlayerManager.MatchPlayerUpdater _controllerUpdater;
        private MatchPlayerManager.MatchPlayerUpdater _animationUpdater;

        private MatchManager         _matchManager;
        private MatchCameraManager   _matchCameraManager;
        private MatchScene           _matchScene;
        private MatchReplayer        _replayer;
        private OutMatchPlayer       _outplayer;

        private void Awake()
        {
            // The delegates are built once here and reused each frame instead of being created in
            // Update.
            _animationUpdater = (MatchPlayer p, float gameTime, float deltaTime) =>
            {
                return p.UpdateAnimation(gameTime, deltaTime);
            };

            _controllerUpdater = (MatchPlayer p, float gameTime, float deltaTime) =>
            {
                return p.UpdateController(gameTime, deltaTime);
            };

            _eventUpdater = (MatchPlayer p, float gameTime, float deltaTime) =>
            {
                return p.UpdateEvent(gameTime, deltaTime);
            };

            _matchScene           = Singleton<MatchScene>.Instance;
            _matchManager         = Singleton<MatchManager>.Instance;
            _replayer             = Singleton<MatchReplayer>.Instance;
            _outplayer            = Singleton<OutMatchPlayer>.Instance;
            _matchCameraManager   = Singleton<MatchCameraManager>.Instance;
        }

        // Use this for initialization
        private void Start()
        {
            MatchTimer.instance.Init();
        }

        // Update is called once per frame
        private void Update()
        {
            if (_matchManager.currentStatus == MatchStatus.Playing)
            {
                MatchTimer.instance.UpdateTime();

                float deltaTime = MatchTimer.instance.DeltaTime;
                float gameTime = MatchTimer.instance.GameTime;

                MatchPlayerManager thePlayerManager = MatchPlayerManager.instance;

                // Each stage runs for all players before the next begins, so controllers see every
                // player's processed events and animation runs last.
                thePlayerManager.IteratorDo(_eventUpdater, gameTime, deltaTime);
                thePlayerManager.IteratorDo(_controllerUpdater, gameTime, deltaTime);
                thePlayerManager.IteratorDo(_animationUpdater, gameTime, deltaTime);

                Ball.instance.StepEvent(gameTime, deltaTime);
                Ball.instance.Step(gameTime, deltaTime);
                _matchScene.Update(gameTime, deltaTime);
                _replayer.AddInfo(gameTime, deltaTime);
            }
            else
            {
                _outplayer.Update();
            }
        }

        private void LateUpdate()
        {
            _matchCameraManager.Update();
        }
    }
}
