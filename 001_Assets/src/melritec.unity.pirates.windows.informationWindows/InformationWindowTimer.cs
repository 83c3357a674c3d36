/*
 * Shows an information window with a countdown label and forwards timer ticks and completion to
 * callbacks the caller supplies. Show sets the text, stores the callbacks and initialises the
 * Timer component. It then subscribes to the timer's step and completion events, writes the
 * starting time and starts counting. On every step the label is refreshed from the timer's current
 * time before the caller is notified. On completion the countdown is stopped before the caller's
 * handler runs.
 */
using melritec.unity.pirates.timer;
using System;
using UnityEngine;

namespace melritec.unity.pirates.windows.informationWindows
{
    //##############################################################################################################################################################
    //##############################################################################################################################################################
    public class InformationWindowTimer : InformationWindow
    {
        public delegate void TimerElapsedHandler(Timer sender);

        //==========================================================================================================================================================
        public UILabel TimerLabel;
        public Timer TimerObj;
        public event TimerElapsedHandler OnSecondElapsed;
        public event TimerElapsedHandler OnTotalElapsed;

        //==========================================================================================================================================================
        public void Show(string title, string text, Int32 seconds, TimerElapsedHandler secondElapsedHandler, TimerElapsedHandler totalElapsedHandler)
        {
            Show(title, text);
            // Plain assignment replaces any handlers left from an earlier Show, whereas the Timer
            // events below are added with +=.
            OnSecondElapsed = secondElapsedHandler;
            OnTotalElapsed = totalElapsedHandler;

            TimerObj.Init(seconds);
            TimerObj.OnStep += SecondElapsed;
            TimerObj.OnTotalTimeElapsed += TotalElapsed;

            SetTime(seconds);

            StartTimer();
        }

        //==========================================================================================================================================================
        public void StartTimer()
        {
            TimerObj.StartCountdown();
        }

        //==========================================================================================================================================================
        public void StopTimer()
        {
            TimerObj.StopCountdown();
        }

        //==========================================================================================================================================================
        private void SetTime(Int32 seconds)
        {
            // A TimeSpan tick is 100 ns, so one second is 10,000,000 ticks, and the long literal
            // keeps the product from overflowing Int32. For 90 seconds the label reads 00:01:30.
            var span = new TimeSpan(seconds * 10000000L);
            TimerLabel.text = span.ToString();
        }

        //==========================================================================================================================================================
        private void SecondElapsed(Timer sender)
        {
            SetTime((Int32)sender.CurTime);
            if (OnSecondElapsed != null)
            {
                OnSecondElapsed(sender);
            }
        }

        //==========================================================================================================================================================
        private void TotalElapsed(Timer sender)
        {
            // Because the timer is stopped first, it is already halted even if the caller's
            // handler then throws.
            StopTimer();
            if (OnTotalElapsed != null)
            {
                OnTotalElapsed(sender);
            }
        }
    }
}
