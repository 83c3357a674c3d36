/*
 * Produces a device identifier once per install and keeps it in a file under external storage, so
 * later launches read the same value back. GetDeviceID fetches Unity's current Android activity
 * and passes it to getID, which caches the result in sID. When the file is missing or shorter than
 * its two-byte header, getID first has GenerateID pick an ID and write it, then reads it.
 * GenerateID tries the telephony device ID, the secure Android ID, the build serial and a
 * name-based UUID in that order, and returns the first that passes its check.
 */
using System;
using System.Text;
using UnityEngine;

namespace melritec.unity.pirates
{
	public class AndroidDeviceIdGenerator
	{
		public AndroidDeviceIdGenerator ()
		{ }
		
		static string EMULATOR_ANDROID_ID = "9774d56d682e549c";
		static string[] BAD_SERIAL_PATTERNS = new string[] { "1234567", "abcdef", "dead00beef" };
		static string ANDROID_ID_PATTERN = "android_id";
		static string UNKNOWN_ID_PATTERN = "unknown";
		static string INSTALATION_DIRECTORY = "/talrinix";
		static string INSTALLATION_FILE = "hcDIDkeep";

		/// <summary>
		/// Cached for the process; set only after a successful read, so if writing or reading
		/// throws it stays null and the next call retries.
		/// </summary>
		static string sID = null;

		public static string GetDeviceID ()
		{
			using (var actClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject activity = actClass.GetStatic<AndroidJavaObject> ("currentActivity"))
				{
					return getID (activity);
				}
			}
		}

		static string GenerateID (AndroidJavaObject activity)
		{
			string id = null;

			//	TelephonyManager ID
			try
			{
				id = GetTelephonyManagerID (activity);
				// A stage's result is rejected when it is blank, only zeros and dashes, or equal
				// to EMULATOR_ANDROID_ID; a rejected or throwing stage falls through to the next
				// one.
				if (!isBadDeviceId (id) && !id.Equals (EMULATOR_ANDROID_ID))
					return id;
			}
			catch (Exception e)
			{
				Log ("Can't Get TelephonyManagerID " + e.StackTrace);
			}

			//	AndroidID
			try
			{
				id = GetAndroidID (activity);
				// The Android ID must also have exactly the length of EMULATOR_ANDROID_ID.
				if (!isBadDeviceId (id) && !id.Equals (EMULATOR_ANDROID_ID) && id.Length == EMULATOR_ANDROID_ID.Length)
					return id;
			}
			catch (Exception e)
			{
				Log ("Can't Get AndroidID " + e.StackTrace);
			}

			//	HardwareSerial
			try
			{
				id = GetHardwareSerial ();
				// A null serial makes isBadSerial throw, which the catch below logs before moving
				// on to the UUID stage.
				if (!isBadSerial (id))
					return id;
			}
			catch (Exception e)
			{
				Log ("Can't Get HardwareSerial " + e.StackTrace);
			}

			//	UUID
			try
			{
				// A fresh random GUID string goes through Java's name-based UUID generator, so
				// this stage yields a new value on every call.
				id = GetUUID (Guid.NewGuid ().ToString ());
				if (!isBadDeviceId (id) && !id.Equals (EMULATOR_ANDROID_ID))
					return id;
			}
			catch (Exception e)
			{
				Log ("Can't Get UUID " + e.StackTrace);
			}

			// Empty means every stage failed; it is still written, as a file holding just two zero
			// header bytes.
			return string.Empty;
		}

		//	Getters ----------------------------------------------------------

		static string GetTelephonyManagerID (AndroidJavaObject activity)
		{
			using (AndroidJavaObject telephonyManager = activity.Call<AndroidJavaObject> ("getSystemService", "phone"))
			{
				return telephonyManager.Call<string> ("getDeviceId");
			}
		}

		static string GetAndroidID (AndroidJavaObject activity)
		{
			using (AndroidJavaClass settingsSecure = new AndroidJavaClass ("android.provider.Settings$Secure"))
			{
				using (AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject> ("getContentResolver"))
				{
					return settingsSecure.CallStatic<string> ("getString", contentResolver, ANDROID_ID_PATTERN);
				}
			}
		}

		static string GetHardwareSerial ()
		{
			using (AndroidJavaClass android = new AndroidJavaClass ("android.os.Build"))
			{
				return android.GetStatic<string> ("SERIAL");
			}
		}

		static string GetUUID (string id)
		{
			using (AndroidJavaClass uuid = new AndroidJavaClass ("java.util.UUID"))
			{
				byte[] b = Encoding.ASCII.GetBytes (id);
				using (AndroidJavaObject uuidObject = uuid.CallStatic<AndroidJavaObject>("nameUUIDFromBytes", b))
				{
					return uuidObject.Call<string> ("toString");
				}
			}
		}

		//	CheckID	----------------------------------------------------------

		static bool isBadDeviceId (string id)
		{
			// Zeros and dashes become spaces before trimming, so "0000-0000" trims to empty and is
			// bad, while "0a00" leaves "a" and passes.
			return (id == null || id.Length == 0 || string.IsNullOrEmpty (id.Replace ('0', ' ').Replace ('-', ' ').Trim ()));
		}

		static bool isBadSerial (string id)
		{
			// Empty or exactly "unknown" is bad outright; otherwise the lowercased serial is bad
			// if it contains any BAD_SERIAL_PATTERNS entry, e.g. "XDEAD00BEEF1" contains
			// "dead00beef".
			if (id.Length != 0 && !id.Equals (UNKNOWN_ID_PATTERN))
			{
				id = id.ToLower ();
				foreach (var badPattern in BAD_SERIAL_PATTERNS)
				{
					if (id.Contains (badPattern))
						return true;
				}
			}
			else
				return true;
		
			return false;
		}

		//	Writing	---------------------------------------------------------
		static void Log (string message)
		{
			UnityEngine.Debug.Log (message);
		}

		static string getID (AndroidJavaObject activity)
		{
			if (sID == null) 
			{
				using (var envClass = new AndroidJavaClass ("android.os.Environment"))
				{
					using (var envObject = envClass.CallStatic<AndroidJavaObject> ("getExternalStorageDirectory"))
					{
						string s_Catalog = envObject.Call<string> ("toString") + INSTALATION_DIRECTORY;
						using (var fileObj = new AndroidJavaObject ("java.io.File", s_Catalog, INSTALLATION_FILE))
						{
							// A file under two bytes cannot hold the length header, so it is
							// regenerated like a missing one.
							if (!fileObj.Call<bool> ("exists") || fileObj.Call<long> ("length") < 2)
							{
								writeInstallationFile (activity, fileObj);
							}
							sID = readInstallationFile (fileObj);	
						}
					}
				}
			}
			
			return sID;
		}
		#region Read
		static string readInstallationFile (AndroidJavaObject fileObj)
		{
			using (var accessor = new AndroidJavaObject ("java.io.RandomAccessFile", fileObj, "r"))
			{
				try
				{
					var len = (int)fileObj.Call<long> ("length");
					byte[] bytes = new byte[len];
					for (int i = 0; i < bytes.Length; ++i)
					{
						bytes[i] = accessor.Call<byte> ("readByte");
					}
					return UtfBytes2String (bytes, false);
				}
				finally
				{
					accessor.Call ("close");
				}
			}
		}
		#endregion
		#region Write
		static void writeInstallationFile (AndroidJavaObject activity, AndroidJavaObject fileObj)
		{
			using (var parentFile = fileObj.Call<AndroidJavaObject> ("getParentFile"))
			{
				// Failing to create the directory or the file throws out of getID to GetDeviceID's
				// caller.
				if (parentFile != null && !parentFile.Call<bool> ("exists") && !parentFile.Call<bool> ("mkdirs"))
						throw new Exception ("Can't create directory");
				}
			if (!fileObj.Call<bool> ("exists") && !fileObj.Call<bool> ("createNewFile"))
			{
				throw new Exception ("Can't create file");
			}

			using (var outObject = new AndroidJavaObject ("java.io.FileOutputStream", fileObj))
			{
				try
				{
					var id = GenerateID (activity);
					Log ("GENERATED ID: " + id);
					byte[] bytes = String2UtfBytes (id, false);
					outObject.Call ("write", bytes);
					outObject.Call ("flush");
				}
				finally
				{
					outObject.Call ("close");
				}
			}
		}
		#endregion
		#region Convert
		static byte[] String2UtfBytes (string str, bool paramBoolean)
		{
			if (str == null)
			{
				str = string.Empty;
			}
			byte[] bytes = Encoding.UTF8.GetBytes (str);
			if (!paramBoolean)
			{
				var i = bytes.Length;
				byte[] arrayOfByte2 = new byte[bytes.Length + 2];
				// Big-endian 16-bit payload length: "abc" becomes 0, 3, 'a', 'b', 'c'. Lengths
				// above 65535 keep only their low 16 bits.
				arrayOfByte2[0] = (byte)(i >> 8 & 255);
				arrayOfByte2[1] = (byte)(i & 255);
				Array.Copy (bytes, 0, arrayOfByte2, 2, bytes.Length);
				bytes = arrayOfByte2;
			}
			return bytes;
		}

		static string UtfBytes2String (byte[] bytes, bool paramBoolean)
		{
			if (bytes == null)
			{
				return string.Empty;
			}
			if (!paramBoolean)
			{
				// Drops the two header bytes without checking them; getID ensures at least two
				// bytes exist.
				var arrayOfByte = new byte[bytes.Length - 2];
				Array.Copy (bytes, 2, arrayOfByte, 0, arrayOfByte.Length);
				bytes = arrayOfByte;
			}
			return Encoding.UTF8.GetString (bytes);
		}
		#endregion
	}
}
