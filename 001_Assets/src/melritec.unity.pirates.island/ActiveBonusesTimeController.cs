/*
 * Keeps one countdown Timer component per bonus ID on this GameObject. AddTimer creates and starts
 * these timers, and other code can then attach or detach its own handlers for a bonus's step and
 * completion events. Requests for an ID with no timer are ignored. RemoveTimers destroys every
 * timer component and empties the map.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.playerData.tables;

namespace melritec.unity.pirates.island
{
    public class ActiveBonusesTimeController : MonoBehaviour
    {
        /// <summary>
        /// Maps each bonus ID to its Timer component; the dictionary is created on the first
        /// AddTimer call.
        /// </summary>
        private Dictionary<int, Timer> m_Timers;

        public void AddTimer(int bonusID, float time)
        {
            if (m_Timers == null)
            {
                m_Timers = new Dictionary<int, Timer>();
            }

            // A repeat AddTimer for the same ID is ignored, so the running timer keeps its first
            // duration and is not restarted.
            if (!m_Timers.ContainsKey(bonusID))
            {
                Timer timer = gameObject.AddComponent<Timer>();

                m_Timers.Add(bonusID, timer);
                // The duration is set and this controller's handlers are attached before
                // StartCountdown runs.
                timer.Init(time);
                timer.OnStep += timer_OnStep;
                timer.OnTotalTimeElapsed += timer_OnTotalTimeElapsed;
                timer.StartCountdown();
            }
        }

        public void SubsribeForTimerStepEvent(int bonusID, Timer.TimeElapsedHandler onStep)
        {
            if(m_Timers.ContainsKey(bonusID))
            {
                m_Timers[bonusID].OnStep += onStep;
            }
        }

        public void UnsribeFromTimerStepEvent(int bonusID, Timer.TimeElapsedHandler onStep)
        {
            if (m_Timers.ContainsKey(bonusID))
            {
                m_Timers[bonusID].OnStep -= onStep;
            }
        }

        public void SubsribeForTimerElaspsedEvent(int bonusID, Timer.TimeElapsedHandler onStep)
        {
            if (m_Timers.ContainsKey(bonusID))
            {
                m_Timers[bonusID].OnTotalTimeElapsed += onStep;
            }
        }

        public void UnsribeFromTimerElaspsedEvent(int bonusID, Timer.TimeElapsedHandler onStep)
        {
            if (m_Timers.ContainsKey(bonusID))
            {
                m_Timers[bonusID].OnTotalTimeElapsed -= onStep;
            }
        }

        public void RemoveTimers()
        {
            foreach (Timer timer in m_Timers.Values)
            {
                // Only the Timer component is destroyed, not the GameObject that carries it and
                // this controller.
                GameObject.Destroy(timer);
            }

            m_Timers.Clear();
        }

        void timer_OnStep(Timer sender)
        {
        
        }

        void timer_OnTotalTimeElapsed(Timer sender)
        {
        
        }

    }
}
