/*
 * Holds a local notification's id plus a type and target id, read from a "type|id" tag.
 */
using System;

namespace melritec.unity
{
	public class LocalNotificationData
	{
		public int NotificationID;
		public NotificationTypes Type = NotificationTypes.None;
		public int ID = -1;
		
		public LocalNotificationData(LocalNotificationTemplate template)
		{
			NotificationID = template.id;
			var tag = template.tag.Split('|');
			// Any other tag shape leaves Type as None and ID as -1. Non-numeric parts throw
			// FormatException.
			if (tag.Length == 2)
			{
					this.Type = (NotificationTypes)Int32.Parse(tag[0]);
					this.ID = Int32.Parse(tag[1]);
			}
		}

		public LocalNotificationData (NotificationTypes type, int notificationID, int id)
		{
			this.Type = type;
			this.NotificationID = notificationID;
			this.ID = id;
		}
	}
}
