using UnityEngine;

/// <summary>
/// One instance of a behaviour: Instance finds it in the scene or creates its object.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
  private static T _instance;

  public static T Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType<T>();
        if (_instance == null)
        {
          _instance = new GameObject(typeof(T).Name).AddComponent<T>();
        }
      }
      return _instance;
    }
  }
}
