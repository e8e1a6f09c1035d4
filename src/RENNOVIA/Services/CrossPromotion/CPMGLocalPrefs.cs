using System;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	/// <summary>
	/// Static class-wrapper for MgLocalPrefs that has bool and DateTimeOffset getter/setter added
	/// </summary>
	public static class CPMgLocalPrefs
	{
		private static MgLocalPrefs __localPrefs;
		/// <summary>
		/// Caches the shared instance on first use.
		/// </summary>
		private static MgLocalPrefs _localPrefs
		{
			get
			{
				if (__localPrefs == null)
				{
					__localPrefs = MgLocalPrefs.instance;
				}

				return __localPrefs;
			}
		}

		/// <summary>
		/// Prefixes keys so cross-promotion entries stay apart from other entries in the same
		/// preference store.
		/// </summary>
		public static string CreateKey(string key)
		{
			return "rennovia.cp." + key;
		}
		
		public static bool HasKey(string key, bool logResult = false)
		{
			bool resultHasKey = _localPrefs.HasKey(key);

			if (logResult)
			{
				Debug.Log("CrossPromotion: HasKey (key = '" + key + "') in local prefs: " + resultHasKey + " at " + Time.time);
			}

			return resultHasKey;
		}

		public static void DeleteKey(string key, bool logResult = false)
		{
			_localPrefs.DeleteKey(key);

			if (logResult)
			{
				Debug.Log("CrossPromotion: DeleteKey (key = '" + key + "') in local prefs at " + Time.time);
			}
		}

		public static void TriggerSaveToFile()
		{
			// Called after each counter change so values survive an abrupt quit.
			_localPrefs.Save(true);
		}

		/// <summary> Gets integer from local prefs </summary>
		/// <param name="key">Key value to get</param>
		/// <param name="defaultValue">If not found, this value is used</param>
		/// <param name="logResult">Show debug message in console about output</param>
		/// <returns>Integer; either obtained key of the passed default value</returns>
		public static int GetInt(string key, int defaultValue, bool logResult = false)
		{
			int prefValue = defaultValue;
			// The default is passed by ref and is presumably left as it is when the key is
			// missing.
			_localPrefs.GetInt(key, ref prefValue);

			if (logResult)
			{
				LogGetMessage(key, prefValue);
			}

			return prefValue;
		}

		/// <summary> Saves an integer to local prefs </summary>
		/// <param name="key">Key for saving</param>
		/// <param name="value">Integer to save</param>
		/// <param name="logResult">Show debug message in console about saved output</param>
		public static void SetInt(string key, int value, bool logResult = false)
		{
			if (logResult)
			{
				LogSetMessage(key, value);
			}

			_localPrefs.SetInt(key, value);
		}

		/// <summary> Gets boolean from local prefs. (Internally it uses Int even for bool.) </summary>
		/// <param name="key">Key value to get</param>
		/// <param name="defaultValue">If not found, this value is used</param>
		/// <param name="logResult">Show debug message in console about output</param>
		/// <returns>Boolean; either obtained key of the passed default value</returns>
		public static bool GetBool(string key, bool defaultValue, bool logResult = false)
		{
			int prefValue = ConvertBoolToInt(defaultValue);
			_localPrefs.GetInt(key, ref prefValue);

			bool result = ConvertIntToBool(prefValue);

			if (logResult)
			{
				LogGetMessage(key, result);
			}

			return result;
		}

		/// <summary> Saves a boolean to local prefs. (Internally it uses Int even for bool.) </summary>
		/// <param name="key">Key for saving</param>
		/// <param name="value">Boolean to save</param>
		/// <param name="logResult">Show debug message in console about saved output</param>
		public static void SetBool(string key, bool value, bool logResult = false)
		{
			if (logResult)
			{
				LogSetMessage(key, value);
			}

			_localPrefs.SetInt(key, ConvertBoolToInt(value));
		}

		/// <summary> Gets string from local prefs. </summary>
		/// <param name="key">Key value to get</param>
		/// <param name="defaultValue">If not found, this value is used</param>
		/// <param name="logResult">Show debug message in console about output</param>
		/// <returns>String; either obtained key of the passed default value</returns>
		public static string GetString(string key, string defaultValue, bool logResult = false)
		{
			string prefValue = defaultValue;

			// The indexer is read twice; null there means the key is missing.
			if (_localPrefs[key] != null)
			{
				prefValue = _localPrefs[key];
			}

			if (logResult)
			{
				LogGetMessage(key, prefValue);
			}

			return prefValue;
		}

		/// <summary> Saves a string to local prefs. </summary>
		/// <param name="key">Key for saving</param>
		/// <param name="value">String to save</param>
		/// <param name="logResult">Show debug message in console about saved output</param>
		public static void SetString(string key, string value, bool logResult = false)
		{
			if (logResult)
			{
				LogSetMessage(key, value);
			}

			_localPrefs[key] = value;
		}

		/// <summary>
		/// Gets DateTimeOffset value (the time in UTC)
		/// In MGE internally this kind of DateTimeOffset are saved in FIXED textual format yyyy.MM.dd HH:mm:ss.fff
		/// </summary>
		/// <param name="key">Key to get</param>
		/// <param name="defaultValue">If not found, this value is used</param>
		/// <param name="logResult">Show DEBUG message about obtained value</param>
		public static DateTimeOffset GetTimeOffset(string key, DateTimeOffset defaultValue, bool logResult = false)
		{
			string storedTimestamp = GetString(key, string.Empty, logResult);

			// An empty stored string is treated like a missing one and gives the default.
			return !string.IsNullOrEmpty(storedTimestamp) ? storedTimestamp.ToUtcDateTime() : defaultValue;
		}

		/// <summary>
		/// Saves a DateTimeOffset value of current time (the time in UTC).
		/// In MGE internally this kind of DateTimeOffset are saved in FIXED textual format yyyy.MM.dd HH:mm:ss.fff
		/// </summary>
		/// <param name="key">Key to save under</param>
		/// <param name="logResult">Show DEBUG message about saved value</param>
		public static void SetCurrentTimeOffset(string key, bool logResult = false)
		{
			// This format must match what ToUtcDateTime parses in GetTimeOffset.
			SetString(key, DateTimeOffset.UtcNow.ToString("yyyy.MM.dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture), logResult);
		}

		private static bool ConvertIntToBool(int intValue)
		{
			// Only exactly 1 reads as true; any other stored integer reads as false.
			return (intValue == 1);
		}

		private static int ConvertBoolToInt(bool boolValue)
		{
			return (boolValue == false) ? 0 : 1;
		}

		private static void LogGetMessage<T>(string key, T value)
		{
			Debug.Log("MgLocalPrefs: Get " + typeof(T).Name + " key = '" + key + "', value = '" + value + "' at " + Time.time);
		}

		private static void LogSetMessage<T>(string key, T value)
		{
			Debug.Log("MgLocalPrefs: Save " + typeof(T).Name + " to key = '" + key + "', value = '" + value + "' at " + Time.time);
		}
	}
}
