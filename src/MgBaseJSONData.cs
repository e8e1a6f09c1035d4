using System;
using System.IO;
using UnityEngine;

/// <summary>
/// JSON data read and written with JsonUtility; unreadable files and text give null.
/// </summary>
[Serializable]
public class MgBaseJSONData<T> where T : MgBaseJSONData<T>
{
  public static T CreateFromFile(string path)
  {
    try
    {
      return CreateFromString(File.ReadAllText(path));
    }
    catch (IOException)
    {
      return null;
    }
  }

  public static T CreateFromString(string json)
  {
    try
    {
      return JsonUtility.FromJson<T>(json);
    }
    catch (ArgumentException)
    {
      return null;
    }
  }

  /// <summary>
  /// Writes the JSON to path; false when the file can't be written.
  /// </summary>
  public bool SaveToFile(string path, bool prettyPrint)
  {
    try
    {
      File.WriteAllText(path, JsonUtility.ToJson(this, prettyPrint));
      return true;
    }
    catch (Exception e)
    {
      Debug.LogError("MgBaseJSONData: can't save " + path + ": " + e.Message);
      return false;
    }
  }
}
