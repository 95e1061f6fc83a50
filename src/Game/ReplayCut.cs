/*
 * A cutscene that only runs BaseCut's Play, which clears IsFinish.
 */
using System;
using UnityEngine;
using Random= UnityEngine.Random;

namespace Game
{
    public class ReplayCut : BaseCut
    {
        public ReplayCut()
        {

        }

        public override void Play()
        {
            base.Play();
        }
    }
}
