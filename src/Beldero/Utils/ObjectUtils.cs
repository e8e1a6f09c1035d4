using System;
using UnityEngine;

namespace Beldero.Utils
{
  public static class ObjectUtils
  {
    /// <summary>
    /// Calls action on every object under root (not root itself), parents before children;
    /// inactive ones only with includeInactive.
    /// </summary>
    public static void WalkHierarchy(Transform root, Action<Transform> action, bool includeInactive)
    {
      foreach (Transform child in root)
      {
        if (!includeInactive && !child.gameObject.activeInHierarchy) continue;
        action(child);
        WalkHierarchy(child, action, includeInactive);
      }
    }

    /// <summary>
    /// Removes the object from the scene.
    /// </summary>
    public static void Dispose(Transform target)
    {
      if (target == null) return;
      target.gameObject.SetActive(false);
      UnityEngine.Object.Destroy(target.gameObject);
    }
  }
}
