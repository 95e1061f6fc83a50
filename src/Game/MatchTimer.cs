/*
 * Keeps the match clock: MatchUpdater calls Init at start and UpdateTime once per playing frame,
 * which advances GameTime by the frame delta and keeps the previous value in LastGameTime.
 */
using UnityEngine;

namespace Game
{
    public class MatchTimer : TsiU.TSingleton<MatchTimer>
    {
        /// <summary>
        /// SecondHalf compares this with half of MatchTotalTime; e.g. a total of 90 makes RealTime
        /// 45 and above the second half.
        /// </summary>
        public int RealTime;

        public float GameTime
        {
            get;
            private set;
        }

        public float LastGameTime
        {
            get;
            private set;
        }

        public float DeltaTime
        {
            get;
            private set;
        }

        public float TimeScale
        {
            get { return UnityEngine.Time.timeScale; }
        }

        public int ServerSyncInterval
        {
            get;
            set;
        }

        public bool SecondHalf
        {
            get { return RealTime >= Singleton<GameData>.Instance.MatchTotalTime / 2f; }
        }

        public void Init()
        {
            GameTime = 0;
            DeltaTime = 0;
        }

        public void UpdateTime()
        {
            // Time.deltaTime is already scaled by Unity's timeScale; at 0.5, a 0.02 s frame adds 0.01.
            DeltaTime = Time.deltaTime;
            LastGameTime = GameTime;
            GameTime += DeltaTime;
        }
    }
}
