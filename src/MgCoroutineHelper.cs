using System;
using System.Collections;
using UnityEngine;

public static class MgCoroutineHelper
{
  private class Runner : MonoBehaviour { }

  private static Runner _runner;

  /// <summary>
  /// Waits the given seconds, then calls back.
  /// </summary>
  public static IEnumerator WaitThenCallback(float seconds, Action callback)
  {
    yield return new WaitForSeconds(seconds);
    callback();
  }

  /// <summary>
  /// Runs a routine for callers that have no behaviour of their own, on an object kept across
  /// scene loads.
  /// </summary>
  public static Coroutine StartCoroutine(IEnumerator routine)
  {
    if (_runner == null)
    {
      GameObject go = new GameObject("_auto_MgCoroutineHelper");
      UnityEngine.Object.DontDestroyOnLoad(go);
      _runner = go.AddComponent<Runner>();
    }
    return _runner.StartCoroutine(routine);
  }
}
