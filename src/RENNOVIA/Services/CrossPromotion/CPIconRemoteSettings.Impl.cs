/*
 * Holds the settings for icon visibility analytics, with built-in defaults that the icon-analytics
 * remote-settings string can override. ParseAnalyticsKey splits that string into key=value pairs
 * once and replaces a default only when its key is present and its value parses. After the first
 * call it returns at once, so remote values that arrive later are ignored. Before it runs, the
 * getters return the defaults.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public static class CPIconRemoteSettings
	{
		public enum BoundsType
		{
			Collider,
			Visual
		}

		/// <summary>
		/// This becomes true even when the remote key is absent, so later calls never read remote
		/// settings again.
		/// </summary>
		private static bool _parsedAnalyticsKey;

		private static float _visibilityProportion = 0.5f;
		public static float visibilityProportion { get { return _visibilityProportion; } }

		private static float _visibilityMinTime = 1f;
		public static float visibilityMinTime { get { return _visibilityMinTime; } }

		private static BoundsType _visibilityBoundsType = BoundsType.Visual;
		public static BoundsType visibilityBoundsType { get { return _visibilityBoundsType; } }

		private static bool _enableTestDrawBounds = false;
		public static bool enableTestDrawBounds { get { return _enableTestDrawBounds; } }

		private static bool _enableShowAnalytics = true;
		public static bool enableShowAnalytics { get { return _enableShowAnalytics; } }

		/// <summary>
		/// A percents value of 0 turns visibility analytics off.
		/// </summary>
		public static bool enableVisibilityAnalytics { get { return visibilityProportion > 0f; } }

		public static void ParseAnalyticsKey()
		{
			if (_parsedAnalyticsKey)
			{
				return;
			}

			string remoteSettingsKey = CPRemoteSettings.iconAnalyticsKey;

			if (RemoteSettings.HasKey(remoteSettingsKey))
			{
				Dictionary<string, string> parsedRemoteSettingsString = CPRemoteSettings.ParseRemoteSettingsString(remoteSettingsKey);

				string argument = "percents";
				if (parsedRemoteSettingsString.ContainsKey(argument))
				{
					int percents = 0;
					if (int.TryParse(parsedRemoteSettingsString[argument], out percents))
					{
						// Percents are clamped before scaling: 25 gives 0.25, 150 gives 1.0, and
						// -5 gives 0, which disables visibility analytics.
						_visibilityProportion = (Mathf.Clamp(percents, 0, 100) / 100f);
					}
				}

				argument = "minTime";
				if (parsedRemoteSettingsString.ContainsKey(argument))
				{
					float minTime = 0f;
					// Invariant culture makes "1.5" parse the same way in every locale. The value
					// is not clamped, so zero or negative times are accepted.
					if (float.TryParse(parsedRemoteSettingsString[argument], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out minTime))
					{
						_visibilityMinTime = minTime;
					}
				}

				argument = "bounds";
				if (parsedRemoteSettingsString.ContainsKey(argument))
				{
					CPRemoteSettings.TryParseEnum(parsedRemoteSettingsString[argument], ref _visibilityBoundsType);
				}

				// testDrawBounds is read only in debug builds, so in other builds it keeps its
				// false default.
				if (Debug.isDebugBuild)
				{
					argument = "testDrawBounds";
					if (parsedRemoteSettingsString.ContainsKey(argument))
					{
						CPRemoteSettings.TryParseBool(parsedRemoteSettingsString[argument], ref _enableTestDrawBounds);
					}
				}

				argument = "showEvent";
				if (parsedRemoteSettingsString.ContainsKey(argument))
				{
					CPRemoteSettings.TryParseBool(parsedRemoteSettingsString[argument], ref _enableShowAnalytics);
				}
			}

			_parsedAnalyticsKey = true;
		}
	}
}
