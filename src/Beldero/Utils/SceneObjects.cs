using System.Linq;
using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// Lookups of components among the scene's objects.
  /// </summary>
  public static class SceneObjects
  {
    public static T[] Components<T>(bool includeInactive = false) where T : Component
    {
      return Object.FindObjectsOfType<T>(includeInactive);
    }

    /// <summary>
    /// The first such component; a missing one is logged unless allowFail.
    /// </summary>
    public static T FirstComponent<T>(bool includeInactive = false, bool allowFail = false) where T : Component
    {
      T found = Components<T>(includeInactive).FirstOrDefault();
      if (found == null && !allowFail)
      {
        Debug.LogError("SceneObjects: no " + typeof(T).Name + " in the scene");
      }
      return found;
    }
  }
}
