using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Key-value preferences kept as text in one JSON file under persistentDataPath; read when the
/// instance starts, written by Save and when the app goes to the background or closes.
/// </summary>
public class MgLocalPrefs : GlobalSingletonBehaviour<MgLocalPrefs>
{
  private const string fileName = "MgLocalPrefs.json";
  private Dictionary<string, string> _values = new Dictionary<string, string>();
  private bool _changed;

  [Serializable]
  private class Data
  {
    public List<string> keys = new List<string>();
    public List<string> values = new List<string>();
  }

  private static string filePath
  {
    get { return Path.Combine(Application.persistentDataPath, fileName); }
  }

  protected override void DoAwake()
  {
    if (File.Exists(filePath))
    {
      Data data = JsonUtility.FromJson<Data>(File.ReadAllText(filePath));
      for (int i = 0; i < data.keys.Count; i++)
      {
        _values[data.keys[i]] = data.values[i];
      }
    }
  }

  /// <summary>
  /// The stored text, or null when the key is missing; null removes the key.
  /// </summary>
  public string this[string key]
  {
    get { return _values.SafeGet(key, null); }
    set
    {
      if (value == null) _values.Remove(key);
      else _values[key] = value;
      _changed = true;
    }
  }

  public bool HasKey(string key)
  {
    return _values.ContainsKey(key);
  }

  public void DeleteKey(string key)
  {
    _changed |= _values.Remove(key);
  }

  /// <summary>
  /// Leaves value as it is and returns false when the key is missing or not an int.
  /// </summary>
  public bool GetInt(string key, ref int value)
  {
    return GetValue(key, ref value);
  }

  public void SetInt(string key, int value)
  {
    SetValue(key, value);
  }

  public bool GetValue<T>(string key, ref T value)
  {
    string text = this[key];
    if (text == null) return false;
    try
    {
      value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text) : (T)Convert.ChangeType(text, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
      return true;
    }
    catch (Exception)
    {
      return false;
    }
  }

  public void SetValue<T>(string key, T value)
  {
    this[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Changes not saved yet are written when the app goes to the background or closes.
  /// </summary>
  private void OnApplicationPause(bool paused)
  {
    if (paused) Save(false);
  }

  protected override void DoDestroy()
  {
    Save(false);
  }

  /// <summary>
  /// Writes the file when something changed, or always when force is set.
  /// </summary>
  public void Save(bool force)
  {
    if (!_changed && !force) return;
    Directory.CreateDirectory(Application.persistentDataPath);
    Data data = new Data { keys = new List<string>(_values.Keys), values = new List<string>(_values.Values) };
    File.WriteAllText(filePath, JsonUtility.ToJson(data));
    _changed = false;
  }
}
