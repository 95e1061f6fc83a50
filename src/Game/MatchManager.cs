/*
 * Builds a match from the server's login response and tears it down again. MatchInit marks the
 * match Playing and places the ball at the server position. It creates each listed player at its
 * server position, facing the ball, and picks the local player by user id. It then points the
 * camera at the ball and the local player, starts the scene helpers and begins replay recording
 * over every player transform. QuitMatch stops the replay, camera and scene, then drops the
 * network connection and returns to login.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RennoTro;
using message;
using TsiU;
using press;

namespace Game
{
    public class MatchManager : Singleton<MatchManager>
    {
        public MatchStatus currentStatus;

        public MatchManager()
        {
        }

        public void StartMatch(message.m_login_toc msg)
        {
            MatchInit(msg);
        }

        public void Pause()
        {
        }

        private void MatchInit(message.m_login_toc msg)
        {
            this.currentStatus = MatchStatus.Playing;

            GameStarter.instance.StartMatch();
            // Server coordinates arrive as integers and are converted with Protocal.Int2Float. The
            // ball is placed before the players because each player's facing is computed from this
            // position.
            Vector3 pos = new Vector3(message.Protocal.Int2Float(msg.ball_pos.x), message.Protocal.Int2Float(msg.ball_pos.y), message.Protocal.Int2Float(msg.ball_pos.z));

            Ball.CreateBall();
            Ball.instance.Reset(pos);

            float startTime = Time.realtimeSinceStartup;
            foreach (p_user_info user_info in msg.user_list)
            {

                MatchUtil.GenerateNPCName(user_info);

                MatchPlayer player = MatchPlayer.CreatePlayer(user_info.id, user_info.player_id, user_info.name, user_info.is_npc);
                MatchPlayerManager.instance.AddPlayer(player);
                // The server position is two-dimensional: its x maps to world x, its y maps to
                // world z, and the height is fixed at 0.
                player.transform.position = new Vector3(message.Protocal.Int2Float(user_info.player_pos.x), 0, message.Protocal.Int2Float(user_info.player_pos.y));
                // The vector from the player to the ball becomes the player's forward, so every
                // player starts facing the ball.
                Vector3 vetor = pos - player.transform.position;
                player.transform.forward = vetor;
                // Only the entry whose id equals msg.user_id becomes SelfPlayer. The camera setup
                // below reads SelfPlayer.transform, so the list is expected to contain the local
                // user.
                if (user_info.id == msg.user_id)
                {
                    MatchPlayerManager.instance.SelfPlayer = player;
                }
            }

            Debuger.Log("初始化球员：" + (Time.realtimeSinceStartup - startTime));



            // MatchPlayer.UpdateEvent divides the ping by this interval, so it has to be set
            // before players start consuming movement events, and it must be nonzero.
            MatchTimer.instance.ServerSyncInterval = msg.sync_internal;

            Singleton<MatchCameraManager>.Instance.ball = Ball.instance.transform;
            Singleton<MatchCameraManager>.Instance.player = MatchPlayerManager.instance.SelfPlayer.transform;
            Singleton<MatchCameraManager>.Instance.StartMatch();

            Singleton<MatchScene>.Instance.Start();

            Singleton<OutMatchPlayer>.Instance.Start();
            // Runs after every player has been added, so the recorded transform array covers the
            // whole roster.
            this.InitReplayer();
        }

        void InitReplayer()
        {
            List<MatchPlayer> players = MatchPlayerManager.instance.Players;
            Transform[] playerTransforms = new Transform[players.Count];
            // The transform at index i is recorded into PlayerData slot i of each frame. FrameData
            // has 12 slots, so the roster must not exceed 12 players.
            for (int i = 0; i < players.Count; ++i)
            {
                playerTransforms[i] = players[i].transform;
            }

            Singleton<MatchReplayer>.Instance.StartRecord(playerTransforms, Ball.instance);
            Singleton<MatchReplayer>.Instance.Resume();
        }

        public void QuitMatch()
        {
            // Any running cut and replay are skipped first, so replay callbacks and frozen
            // animators are settled before the scene is cleared and the connection is closed.
            Singleton<CutManager>.Instance.Skip();
            Singleton<MatchReplayer>.Instance.Skip();
            Singleton<MatchCameraManager>.Instance.Disable();
            Singleton<MatchScene>.instance.Clear();
            Singleton<OutMatchPlayer>.Instance.End();

            GameStarter.instance.EndMatch();
            Singleton<GameModule>.Instance.StopPing();
            NetManager.instance.Disconnect();
            Singleton<SceneMgr>.Instance.GoLogin();
        }

        public void SwitchStatus(MatchStatus status)
        {
            this.currentStatus = status;

            if (status == MatchStatus.Playing)
            {

            }
            else if (status == MatchStatus.OutMatch)
            {
                // Entering OutMatch stops every player. Entering Playing only records the status.
                MatchUtil.StopAllPlayer();
            }
        }


        /// <summary>
        /// Returns to Playing and resumes replay recording, then logs that the replay has ended.
        /// </summary>
        void ReplayEnd()
        {
            this.SwitchStatus(MatchStatus.Playing);
            Singleton<MatchReplayer>.Instance.Resume();

            Debuger.Log("回放结束");

        }

    }
}
