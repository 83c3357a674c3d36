/*
 * Tracks how long the player has been logged in and keeps one reward item for each configured
 * time-login ID, enabling an item once enough seconds have passed. Init must run first: it sets
 * the static instance, reads the stored login time, and builds the items from TimeLoginManager's
 * data. Update then adds the elapsed play time every frame and re-checks every item. An item
 * counts as obtained while TimeLoginManager marks it as taken and the server time is still before
 * its expiry date. Items raise their own events when their state changes, so listeners learn of
 * each change.
 */
using System.Collections.Generic;
using melritec.unity.pirates;
using UnityEngine;

namespace melritec.pirates.island.dailyreward.timelogin
{
    /// <summary>
    /// Holds one reward's time threshold and its enabled and obtained flags, and raises an event
    /// after each change.
    /// </summary>
    public class TimeLoginItem
    {
        int m_ID;
        int m_Seconds;
        bool m_IsEnabled;
        bool m_IsObtained;

        public TimeLoginItem (int id, int seconds)
        {
            m_ID = id;
            m_Seconds = seconds;
        }

        public delegate void ItemStateChanged(TimeLoginItem item);

        #region Events
        public event ItemStateChanged OnItemEnabled;
        public event ItemStateChanged OnItemDisabled;
        public event ItemStateChanged OnItemObtain;
        #endregion

        #region Properties
        public int ID { get { return m_ID; } }
        public int Seconds { get { return m_Seconds; } }
        public bool IsEnabled { get { return m_IsEnabled; } }
        public bool IsObtained { get { return m_IsObtained; } }
        #endregion

        #region Public Methods
        public void Enable()
        {
            m_IsEnabled = true;
            // Enabling also clears the obtained flag, so an item cannot be both enabled and
            // obtained through this method.
            m_IsObtained = false;

            // Handlers run after the fields are set, so they see the new state.
            if (OnItemEnabled != null) OnItemEnabled(this);
        }

        public void Disable()
        {
            m_IsEnabled = false;

            if (OnItemDisabled != null) OnItemDisabled(this);
        }

        public void Obtain()
        {
            m_IsObtained = true;

            if (OnItemObtain != null) OnItemObtain(this);
        }
        #endregion

    }

    public class TimeLoginController : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Set only in Init and null before it; if Init runs again, the last caller becomes the
        /// instance.
        /// </summary>
        static TimeLoginController m_Instance;
        Dictionary<int, TimeLoginItem> m_Items = new Dictionary<int, TimeLoginItem>();
        int m_CurrentPlayerLoginTime;
        float m_StartCounterTime;
        int m_PassLoginTime;
        #endregion

        #region Properties
        public int CurrentPlayerLoginTime { get { return m_CurrentPlayerLoginTime; } }
        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for an ID that was not loaded.
        /// </summary>
        public TimeLoginItem GetItem(int id) { return m_Items[id]; }
        public static TimeLoginController Instance { get { return m_Instance; } }
        #endregion

        #region Private Methods
        bool IsItemAvailable(TimeLoginItem item)
        {
            // An already enabled item is not available, so Update does not raise OnItemEnabled
            // again every frame; with Seconds 300, a login time of 299 gives false and 300 gives
            // true.
            return !item.IsEnabled && m_CurrentPlayerLoginTime >= item.Seconds;
        }

        bool IsItemObtained(TimeLoginItem item)
        {
            return TimeLoginManager.IsRewardTaken(item.ID) && (TimeManager.Instance.GetServerTime() < TimeLoginManager.GetObtainedRewardExpiredDate(item.ID));
        }
        #endregion

        #region MonoBehaviour Callbacks
        public void Init()
        {
            m_Instance = this;

            m_StartCounterTime = Time.time;
            // The stored total is divided by 1000 and truncated to compare with item Seconds; for
            // example 125500 becomes 125.
            m_PassLoginTime = (int)(GameSettings.Instance.Player.PlayerCharacter.TimeLogin / 1000);
            // Right after start the elapsed part is 0, so this equals the stored time.
            m_CurrentPlayerLoginTime = m_PassLoginTime + (int)(Time.time - m_StartCounterTime);

            List<int> timeLoginIDs = TimeLoginManager.GetTimeLoginIDs();
            for (int i = 0; i < timeLoginIDs.Count; i++)
            {
                TimeLoginData timeLoginData = TimeLoginManager.GetTimeLoginData(timeLoginIDs[i]);

                TimeLoginItem timeLoginItem = new TimeLoginItem(timeLoginData.ID, timeLoginData.Seconds);
                // The obtained check wins, so an obtained item is never enabled or disabled here.
                if (IsItemObtained(timeLoginItem))
                {
                    timeLoginItem.Obtain();
                }
                else
                {
                    if(IsItemAvailable(timeLoginItem))
                    {
                        timeLoginItem.Enable();
                    }
                    else
                    {
                        timeLoginItem.Disable();
                    }
                }

                // Add throws if TimeLoginManager returns the same ID twice.
                m_Items.Add(timeLoginData.ID, timeLoginItem);
            }
        }

        void Update()
        {
            // Elapsed play time is truncated to whole seconds before adding.
            m_CurrentPlayerLoginTime = m_PassLoginTime + (int)(Time.time - m_StartCounterTime);
            foreach (TimeLoginItem item in m_Items.Values)
            {
                // An obtained item is not enabled, so once its expiry date passes it becomes
                // enabled here, and that also clears its obtained flag.
                if (IsItemAvailable(item) && !IsItemObtained(item)) item.Enable();
            }
        }
        #endregion

    }
}
