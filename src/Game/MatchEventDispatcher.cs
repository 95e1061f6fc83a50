/*
 * Routes match events, keyed by MatchEventKey, to subscribed handlers and then plays a sound for
 * some of those keys. The constructor puts a do-nothing delegate into the dictionary for every
 * enum value, so every declared key has an entry before anything attaches. TrigerEvent runs the
 * handlers first and then PlayMatchAudio.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TsiU;
using message;
using press;

namespace Game
{
    public class MatchEventDispatcher : Singleton<MatchEventDispatcher>
    {
        public delegate void CommonEvent(MatchEventData data);
        public Dictionary<MatchEventKey, CommonEvent> m_dicEvents = new Dictionary<MatchEventKey, CommonEvent>();

        public MatchEventDispatcher()
        {
            var temp = System.Enum.GetValues(typeof(MatchEventKey));

            foreach (MatchEventKey value in temp)
            {
                // Keys come from Enum.GetValues, so every value of the enum is registered and
                // Dictionary.Add cannot see a duplicate key here.
                AddDelegate(value);
            }
        }

        void AddDelegate(MatchEventKey key)
        {
            // The empty placeholder is never detached, because no caller holds a reference to it,
            // so invoking an entry never hits a null delegate even after every handler has been
            // removed.
            m_dicEvents.Add(key, delegate(MatchEventData data)
                               {
                               });
        }

        public void TrigerEvent(MatchEventKey key, MatchEventData param)
        {
            if (m_dicEvents.ContainsKey(key))
            {
                // Handlers run synchronously, in the order they were attached. If a handler
                // throws, the sound below is not played.
                m_dicEvents[key](param);

                PlayMatchAudio(key);
            }
            else
            {
                // Every enum value is pre-registered, so this branch is reached only for a key
                // value cast from outside the enum.
                Debug.LogError("没有这个定义的事件:" + key);
            }
        }

        public void AttachEvent(MatchEventKey strEventKey, CommonEvent attachEvent)
        {
            if (m_dicEvents.ContainsKey(strEventKey) == true)
            {
                // Attaching the same handler twice adds it twice, and it is then called twice for
                // each trigger.
                m_dicEvents[strEventKey] += attachEvent;
            }
            else
            {
                Debug.LogError("没有这个定义的事件:" + strEventKey);
            }
        }

        public void DetachEvent(MatchEventKey strEventKey, CommonEvent attachEvent)
        {
            if (m_dicEvents.ContainsKey(strEventKey) == true)
            {
                // Removing a handler that is not attached leaves the entry unchanged. If the
                // handler was attached twice, one of the copies is removed.
                m_dicEvents[strEventKey] -= attachEvent;
            }
            else
            {
                Debug.LogError("没有这个定义的事件:" + strEventKey);
            }
        }

        void PlayMatchAudio(MatchEventKey key)
        {
            switch (key)
            {
                case MatchEventKey.StartMatch:
                    AudioManager.Instance.PlaySoundOnce("TempMatchSound/Whistling_KickOff", 0.5f);
                    // The ambience starts together with the kickoff whistle, through PlaySoundBack
                    // rather than the one-shot call.
                    AudioManager.Instance.PlaySoundBack("Ambience_sea", 1f);
                    break;
                case MatchEventKey.MiddleMatch:
                    AudioManager.Instance.PlaySoundOnce("TempMatchSound/Whistling_End", 0.5f);
                    break;
                case MatchEventKey.EndMatch:
                    AudioManager.Instance.PlaySoundOnce("TempMatchSound/Whistling_End", 0.5f);
                    break;
                case MatchEventKey.Goal:
                    AudioManager.Instance.PlaySoundOnce("ui_goal", 0.5f);
                    break;
                case MatchEventKey.Cut_Finish:
                    AudioManager.Instance.PlaySoundOnce("TempMatchSound/Whistling_HalfTime", 0.5f);
                    break;
                // Random.Range(int, int) excludes its upper bound, so Pass picks suffix 1 or 2,
                // Shoot picks 1 to 3 and SlidingTackle picks 1 to 5, for example "Pass_02". Keys
                // not listed here play no sound.
                case MatchEventKey.Pass:

                    AudioManager.Instance.PlaySoundOnce("Football/Pass/Pass_0" + UnityEngine.Random.Range(1, 3), 0.5f);
                    break;
                case MatchEventKey.Shoot:
                    AudioManager.Instance.PlaySoundOnce("Football/Shoot/Shoot_0" + UnityEngine.Random.Range(1, 4), 0.5f);
                    break;
                case MatchEventKey.SlidingTackle:
                    AudioManager.Instance.PlaySoundOnce("Football/Tackle_Slide/Tackle_Slide_0" + UnityEngine.Random.Range(1, 6), 0.5f);
                    break;
            }
        }
    }
}
