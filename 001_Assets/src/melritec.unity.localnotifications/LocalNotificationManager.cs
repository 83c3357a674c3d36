// Stand-in for the device's local notifications (no device here): notifications are recorded, never delivered.
using System;
using System.Collections.Generic;

namespace melritec.unity.localnotifications
{
    public class LocalNotificationManager
    {
        public class Notification
        {
            public NotificationTypes Type;
            public int ID;
            public string TitleParam;
            public string TextParam;
            public DateTime FireDate;
        }

        private static LocalNotificationManager m_Instance;

        public static LocalNotificationManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new LocalNotificationManager();
                }
                return m_Instance;
            }
        }

        public int TutorialTime = 3600;
        public int FewHoursTime = 4 * 3600;
        public int OneDayTime = 24 * 3600;
        public int ThreeDayTime = 3 * 24 * 3600;
        public int OneWeekTime = 7 * 24 * 3600;
        public int TwoWeeksTime = 14 * 24 * 3600;
        public int ThreeWeeksTime = 21 * 24 * 3600;

        public readonly List<Notification> Scheduled = new List<Notification>();

        public void ScheduleNotification(NotificationTypes type, int seconds)
        {
            ScheduleNotification(type, string.Empty, string.Empty, seconds, -1);
        }

        public void ScheduleNotification(NotificationTypes type, string titleParam, string textParam, int seconds)
        {
            ScheduleNotification(type, titleParam, textParam, seconds, -1);
        }

        public void ScheduleNotification(NotificationTypes type, string titleParam, string textParam, int seconds, int id)
        {
            CancelNotification(type, id);
            Scheduled.Add(new Notification
            {
                Type = type,
                ID = id,
                TitleParam = titleParam,
                TextParam = textParam,
                FireDate = DateTime.Now.AddSeconds(seconds)
            });
        }

        public void CancelNotification(NotificationTypes type)
        {
            Scheduled.RemoveAll(n => n.Type == type);
        }

        public void CancelNotification(NotificationTypes type, int id)
        {
            Scheduled.RemoveAll(n => n.Type == type && n.ID == id);
        }

        public void CacheLocalNotificationData()
        {
            RemoveFired();
        }

        public void HideAllNotifications()
        {
            RemoveFired();
        }

        private void RemoveFired()
        {
            DateTime now = DateTime.Now;
            Scheduled.RemoveAll(n => n.FireDate <= now);
        }
    }
}
