/*
 * Forwards game analytics events to Firebase, choosing at setup between the Android native plugin
 * and the Firebase Unity SDK used on iOS. SetPlayerData must run before any Track call, because it
 * creates the platform tracker held in m_Tracker and initialises session timing and user identity.
 * Every public method then builds a name-keyed parameter dictionary and hands it to that tracker.
 * The private iTracker interface hides the two APIs: the Android one takes the dictionary as is,
 * while the iOS one turns each entry into a string-valued Parameter.
 */
using firebase = Firebase.Analytics.FirebaseAnalytics;
using Firebase.Analytics;
using SA.AndroidNative.Firebase;
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.analytics;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates
{
	/// <summary>
	/// Implements IAnalyticTracker over whichever platform tracker SetPlayerData last created.
	/// </summary>
	public class FirebaseAnalytics : IAnalyticTracker
		{
			/// <summary>
			/// Common surface over the two Firebase back ends, so the public methods never branch
			/// on platform.
			/// </summary>
			private interface iTracker
			{
				void Init (string userID, string userPropertyName, string userPropertyValue, int minSessionDuration, int sessionTimeout);
				void Track (string data);
				void Track (string data, Dictionary<string, object> eventParams);
			}
			private class AndroidTracker : iTracker
			{
				public AndroidTracker ()
				{ }

				public void Init (string userID, string userPropertyName, string userPropertyValue, int minSessionDuration, int sessionTimeout)
				{
					SA.AndroidNative.Firebase.Analytics.Init ();
					SA.AndroidNative.Firebase.Analytics.SetEnabled (true);
					// The durations are passed on as the raw integers given to Init, unlike the
					// iOS path, which converts them to TimeSpan.
					SA.AndroidNative.Firebase.Analytics.SetMinimumSessionDuration (minSessionDuration);
					SA.AndroidNative.Firebase.Analytics.SetSessionTimeoutDuration (sessionTimeout);
					SA.AndroidNative.Firebase.Analytics.SetUserId (userID);
					SA.AndroidNative.Firebase.Analytics.SetUserProperty (userPropertyName, userPropertyValue);
				}

				public void Track (string data)
				{
					SA.AndroidNative.Firebase.Analytics.LogEvent (data, null);
				}

				public void Track (string data, System.Collections.Generic.Dictionary<string, object> eventParams)
				{
					SA.AndroidNative.Firebase.Analytics.LogEvent (data, eventParams);
				}
			}
			private class IOSTracker : iTracker
			{
				public IOSTracker ()
				{ }

				public void Init (string userID, string userPropertyName, string userPropertyValue, int minSessionDuration, int sessionTimeout)
				{
					// The integers are read as milliseconds: from SetPlayerData, 1000 becomes a
					// one-second minimum session and 1800000 a thirty-minute timeout.
					firebase.SetMinimumSessionDuration (TimeSpan.FromMilliseconds (minSessionDuration));
					firebase.SetSessionTimeoutDuration (TimeSpan.FromMilliseconds (sessionTimeout));
					firebase.SetUserId (userID);
					firebase.SetUserProperty (userPropertyName, userPropertyValue);
				}

				public void Track (string eventName)
				{
					firebase.LogEvent (eventName);
				}

				public void Track (string eventName, Dictionary<string, object> param)
				{
					// The array is sized to the dictionary count and filled in key order, so each
					// entry yields exactly one Parameter.
					Parameter[] parameters = new Parameter[param.Count];

					int i = 0;
					foreach (object key in param.Keys)
					{
						// Every value is converted with ToString, so a level of 5 is logged as the
						// string "5"; a null value would throw here, and keys must be strings.
						parameters[i] = new Parameter (key as string, param[key as string].ToString ());
						++i;
					}
					firebase.LogEvent (eventName, parameters);
				}
			}
			/// <summary>
			/// Null until SetPlayerData runs; every Track method dereferences it without a check,
			/// so calling one first raises NullReferenceException.
			/// </summary>
			private iTracker m_Tracker;
			#region Constructors

			public FirebaseAnalytics ()
			{ }

			#endregion

			public void SetPlayerData (PlayerData playerData)
			{	
				// IPhonePlayer selects the iOS SDK; any other platform, the Unity editor included,
				// gets the Android plugin tracker. Calling again replaces the tracker and
				// reinitialises it.
				m_Tracker = Application.platform == RuntimePlatform.IPhonePlayer ? (iTracker) new IOSTracker () : new AndroidTracker ();
				string userID = GameSettings.Instance.Player.PlayerID;
				// Identity comes from GameSettings.Instance.Player, not the playerData argument:
				// the property name is the character ID after an underscore, so ID 12 gives "_12",
				// and its value is that character's level as text.
				string userPropertyName = string.Format ("_{0}", GameSettings.Instance.Player.PlayerCharacter.ID);
				string userPropertyValue = GameSettings.Instance.Player.PlayerCharacter.level.ToString ();
				if (m_Tracker != null)
				{
					m_Tracker.Init (userID, userPropertyName, userPropertyValue, 1000, 1800000);
				}
			}

			public void Track (string data)
			{
				m_Tracker.Track (data);
			}

			/// <summary>
			/// The generic overloads name their values by position as param1 up to param4, so the
			/// logged schema depends on argument order.
			/// </summary>
			public void Track (string data, string param)
			{
				var eventParams = new Dictionary<string, object> ();
				eventParams.Add ("param1", param);
				m_Tracker.Track (data, eventParams);
			}

			public void Track (string data, string param1, string param2)
			{
				var eventParams = new Dictionary<string, object> ();
				eventParams.Add ("param1", param1);
				eventParams.Add ("param2", param2);

				m_Tracker.Track (data, eventParams);
			}

			public  void Track (string data, string param1, string param2, string param3)
			{
				var eventParams = new Dictionary<string, object> ();
				eventParams.Add ("param1", param1);
				eventParams.Add ("param2", param2);
				eventParams.Add ("param3", param3);

				m_Tracker.Track (data, eventParams);
			}

			public void Track (string data, string param1, string param2, string param3, string param4)
			{
				var eventParams = new Dictionary<string, object> ();
				eventParams.Add ("param1", param1);
				eventParams.Add ("param2", param2);
				eventParams.Add ("param3", param3);
				eventParams.Add ("param4", param4);

				m_Tracker.Track (data, eventParams);
			}

			public void TrackTutorialStepAnalytics (string eventName, int step)
			{
				var eventParams = new Dictionary<string, object> ();
				// The step stays an int in the dictionary; Android receives it as a number, iOS as
				// its string form.
				eventParams.Add ("tutorialStep", step);
				m_Tracker.Track (eventName, eventParams);
			}

			public void TrackLevelUpAnalytics (string eventName, int level, int gold, int rum, int crystals, int singleMissionsOpen)
			{
				
				var eventParams = new Dictionary<string, object> ();
				eventParams.Add ("level", level);
				eventParams.Add ("singleMissionsOpen", singleMissionsOpen);
				eventParams.Add ("gold", gold);
				eventParams.Add ("rum", rum);
				eventParams.Add ("crystals", crystals);
				m_Tracker.Track (eventName, eventParams);
			}

			public void TrackRealPaymentAnalytics (string eventName, float price, string productID, string marketType)
			{
				var eventParams = new Dictionary<string, object> ();
				eventParams.Add ("marketType", marketType);
				eventParams.Add ("price", price);
				eventParams.Add ("productID", productID);
				m_Tracker.Track (eventName, eventParams);
			}

			public void TrackCurrencyAccrualAnalytics (int amount, string currencyName, int accuralType)
			{
				var eventParams = new Dictionary<string, object> ();
				eventParams.Add ("amount", amount);
				eventParams.Add ("currencyName", currencyName);
				eventParams.Add ("accuralType", accuralType);
				// The event name is fixed, so every accrual shares one event and differs only by
				// its three parameters.
				string eventName = "CurrencyAccrual";
				m_Tracker.Track (eventName, eventParams);
			}

			public void TrackSocialNetworkConnectAnalytics (int socialNetwork)
			{
				var eventParams = new Dictionary<string, object> ();
				string socialName = string.Empty;
				// Codes 0 to 3 map to a network name; any other code leaves socialName as
				// string.Empty and the event is still sent.
				switch (socialNetwork)
				{
				case 0:
					socialName = "Facebook";
					break;
				case 1:
					socialName = "Twitter";
					break;
				case 2:
					socialName = "GooglePlus";
					break;
				case 3:
					socialName = "Vk";
					break;
				}
				eventParams.Add ("SocialNetwork", socialName);
				string eventName = "TrackSocialNetworkConnectAnalytics";
				m_Tracker.Track (eventName, eventParams);
			}

			public void TrackPostingToSocialNetworkAnalytics (int socialNetwork, string reason)
			{

				var eventParams = new Dictionary<string, object> ();
				string socialName = string.Empty;
				// Same code-to-name mapping as the connect event; a new network must be added to
				// both switches.
				switch (socialNetwork)
				{
				case 0:
					socialName = "Facebook";
					break;
				case 1:
					socialName = "Twitter";
					break;
				case 2:
					socialName = "GooglePlus";
					break;
				case 3:
					socialName = "Vk";
					break;
				}
				eventParams.Add ("SocialNetwork", socialName);
				string eventName = "TrackPostingToSocialNetworkAnalytics";
				m_Tracker.Track (eventName, eventParams);
			}

			#region IAnalyticTracker implementation
			
			/// <summary>
			/// Events are handed to the tracker as each Track call runs, so nothing is queued for
			/// this method to send.
			/// </summary>
			public void Dispatch ()
			{
			}

			#endregion

			#region IAnalyticTracker implementation

			/// <summary>
			/// This overload logs transactionIdentifier and currencyCode alongside price and
			/// productID, under the caller's eventName.
			/// </summary>
			public void TrackRealPaymentAnalytics (string eventName, float price, string productID, string marketType, string transactionIdentifier, string currencyCode)
			{
				var eventParams = new Dictionary<string, object> ();
				eventParams.Add ("transactionIdentifier", transactionIdentifier);
				eventParams.Add ("price", price);
				eventParams.Add ("productID", productID);
				eventParams.Add ("currencyCode", currencyCode);
				m_Tracker.Track (eventName, eventParams);
			}

			#endregion
		}
}
