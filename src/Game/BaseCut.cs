/*
 * Base for a cutscene step: Play clears IsFinish, and CutManager waits for IsFinish before
 * starting the next cut.
 */
using UnityEngine;

namespace Game
{
    public class BaseCut
    {
        public bool IsFinish;

        public virtual void Play()
        {
            IsFinish = false;
        }

        public virtual void PlayEnd()
        {
            Debuger.Log("过场结束");
        }
    }
}
