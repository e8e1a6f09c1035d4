using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Extension helpers shared by the Mage scripts.
/// </summary>
public static class MgUnityExtension
{
  public const string timeFormat = "yyyy.MM.dd HH:mm:ss.fff";

  public static string ConvertToString(this Enum value)
  {
    return value.ToString();
  }

  /// <summary>
  /// Parses an enum name (case ignored); anything else gives defValue.
  /// </summary>
  public static T ConvertToEnum<T>(this string value, T defValue) where T : struct
  {
    T result;
    return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result) ? result : defValue;
  }

  public static TValue SafeGet<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defValue)
  {
    TValue value;
    return dict != null && key != null && dict.TryGetValue(key, out value) ? value : defValue;
  }

  public static void SafeSet<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
  {
    dict[key] = value;
  }

  /// <summary>
  /// The value under key, else the value under defKey, else the type's default.
  /// </summary>
  public static TValue SafeGetByDefKey<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TKey defKey)
  {
    TValue value;
    if (dict != null && dict.TryGetValue(key, out value)) return value;
    return dict.SafeGet(defKey, default(TValue));
  }

  /// <summary>
  /// Adds every value of the enum key that is missing, with defValue.
  /// </summary>
  public static Dictionary<TKey, TValue> DefValueForEnumKey<TKey, TValue>(this Dictionary<TKey, TValue> dict, TValue defValue) where TKey : struct
  {
    foreach (TKey key in Enum.GetValues(typeof(TKey)))
    {
      if (!dict.ContainsKey(key)) dict.Add(key, defValue);
    }
    return dict;
  }

  /// <summary>
  /// Appends " at " and the time since the start, as the log lines do.
  /// </summary>
  public static string AddTime(this string text)
  {
    return text + " at " + Time.time;
  }

  /// <summary>
  /// Reads the UTC time written with timeFormat; unreadable text gives DateTimeOffset.MinValue.
  /// </summary>
  public static DateTimeOffset ToUtcDateTime(this string text)
  {
    DateTime time;
    if (DateTime.TryParseExact(text, timeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time))
    {
      return new DateTimeOffset(time, TimeSpan.Zero);
    }
    return DateTimeOffset.MinValue;
  }

  /// <summary>
  /// The two-letter ISO 639-1 code; Taiwanese Chinese is zh-TW, and none and uni keep their names.
  /// </summary>
  public static string ToISO639_1(this MageAppUILang lang)
  {
    return lang == MageAppUILang.zhTW ? "zh-TW" : lang.ConvertToString();
  }

  /// <summary>
  /// std stands for the store the project settings name, and where they say std too, the
  /// platform's own store: Google Play on Android, the App Store on iOS.
  /// </summary>
  public static MageAppStore AutoDetect(this MageAppStore store)
  {
    if (store != MageAppStore.std) return store;
    store = PrjSettings.instance.activePlatformSettings.appStore;
    if (store != MageAppStore.std) return store;
    return MgUnityHelper.platform == MageAppPlatform.ios ? MageAppStore.apple : MageAppStore.google;
  }

  /// <summary>
  /// The first object named name under obj at any depth, inactive ones included; null when none.
  /// </summary>
  public static GameObject FindChild(this GameObject obj, string name)
  {
    if (obj == null) return null;
    foreach (Transform child in obj.transform)
    {
      if (child.name == name) return child.gameObject;
      GameObject found = FindChild(child.gameObject, name);
      if (found != null) return found;
    }
    return null;
  }
}
