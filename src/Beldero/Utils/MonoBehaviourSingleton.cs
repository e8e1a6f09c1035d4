using System;
using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// How MonoBehaviourSingleton finds its instance: OnlyActive looks at active objects only,
  /// AutoCreate makes an object when none is found, dontDestroyOnLoad keeps a created one across
  /// scenes.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class MonoBehaviourSingletonAttribute : Attribute
  {
    public readonly bool dontDestroyOnLoad;
    public readonly bool hidden;
    public readonly bool unique;
    public bool OnlyActive = true;
    public bool AutoCreate = true;

    public MonoBehaviourSingletonAttribute(bool dontDestroyOnLoad, bool hidden, bool unique)
    {
      this.dontDestroyOnLoad = dontDestroyOnLoad;
      this.hidden = hidden;
      this.unique = unique;
    }
  }

  /// <summary>
  /// The scene's one behaviour of its type, found (or made) as its MonoBehaviourSingleton
  /// attribute says; null when none is found and none may be made.
  /// </summary>
  public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
  {
    private static T _instance;

    public static T Instance
    {
      get
      {
        if (_instance != null && (_instance.gameObject.activeInHierarchy || !Settings.OnlyActive)) return _instance;

        MonoBehaviourSingletonAttribute settings = Settings;
        _instance = FindObjectsOfType<T>(!settings.OnlyActive).Length > 0 ? FindObjectsOfType<T>(!settings.OnlyActive)[0] : null;
        if (_instance == null && settings.AutoCreate)
        {
          GameObject go = new GameObject(typeof(T).Name);
          if (settings.dontDestroyOnLoad) DontDestroyOnLoad(go);
          _instance = go.AddComponent<T>();
        }
        return _instance;
      }
    }

    private static MonoBehaviourSingletonAttribute Settings
    {
      get
      {
        object[] found = typeof(T).GetCustomAttributes(typeof(MonoBehaviourSingletonAttribute), true);
        return found.Length > 0 ? (MonoBehaviourSingletonAttribute)found[0] : new MonoBehaviourSingletonAttribute(false, false, true);
      }
    }
  }
}
