using UnityEngine;

/// <summary>
/// One live instance for the whole run: instance finds it or creates its own object
/// ("_autoGlobal_" + type name), which survives scene loads. A second one destroys itself.
/// </summary>
public abstract class GlobalSingletonBehaviour<T> : MonoBehaviour where T : GlobalSingletonBehaviour<T>
{
  protected static T _instance;

  public static T instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType<T>();
        if (_instance == null)
        {
          _instance = new GameObject("_autoGlobal_" + typeof(T).Name).AddComponent<T>();
        }
      }
      return _instance;
    }
  }

  /// <summary>
  /// Destroys the live instance's object, at once or at the end of the frame.
  /// </summary>
  public static void Release(bool immediate)
  {
    if (_instance == null) return;
    if (immediate) DestroyImmediate(_instance.gameObject);
    else Destroy(_instance.gameObject);
    _instance = null;
  }

  protected void Awake()
  {
    if (_instance != null && _instance != this)
    {
      Destroy(gameObject);
      return;
    }
    _instance = (T)this;
    DontDestroyOnLoad(gameObject);
    DoAwake();
  }

  protected void OnDestroy()
  {
    if (_instance != this && _instance != null) return;
    _instance = null;
    DoDestroy();
  }

  protected virtual void DoAwake() { }

  protected virtual void DoDestroy() { }
}
