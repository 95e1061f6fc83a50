/*
 * Queues cutscenes built from server messages and plays them one at a time. Play enables playback,
 * Update starts the next queued cut once the current one is finished or cleared, Skip ends the
 * running cut, and Clear empties the queue and disables playback until Play is called again.
 */
using System.Collections.Generic;
using RennoTro;
using message;

namespace Game
{
    public class CutManager : Singleton<CutManager>
    {
        public Queue<BaseCut> Cuts = new Queue<BaseCut>();
        private BaseCut CurCut;
        bool IsEnable;

        public void AddCut(m_cutscenes_toc cutdata)
        {
            // Only type 1 becomes a GoalCut; any other type is dropped.
            if (cutdata.type == 1)
            {
               GoalCut cut = new GoalCut();
               cut.cutdata = cutdata;
                Cuts.Enqueue(cut);
            }

        }

        public void Play()
        {
            CurCut = null;
            IsEnable = true;
        }

        public void Skip()
        {
            if (CurCut == null)
            {
                return;
            }

            if (CurCut.IsFinish)
            {
                return;
            }

            // PlayEnd finishes the cut; clearing CurCut lets the next Update dequeue the following
            // one.
            CurCut.PlayEnd();
            CurCut = null;
        }

        public void Update()
        {
            if (!IsEnable)
            {
                return;
            }
            if (Cuts.Count <= 0)
            {
                return;
            }

            if (CurCut != null && !CurCut.IsFinish)
            {
                return;
            }

            CurCut = Cuts.Dequeue();
            CurCut.Play();
        }

        public void Clear()
        {
            Cuts.Clear();
            CurCut = null;
            IsEnable = false;
        }
    }
}
