// Plain stand-in of the sprite GUI system (not part of these scripts): the widget under the touch.
using System.Linq;
using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// Plain stand-in of the sprite GUI system (not part of these scripts): the widget under the
  /// touch is the nearest collider of a SpriteGUIWidget hit by the main camera's ray.
  /// </summary>
  public class SpriteGUIController : MonoBehaviour
  {
    private static SpriteGUIController _instance;

    public static SpriteGUIController Instance
    {
      get { return _instance != null ? _instance : (_instance = FindObjectOfType<SpriteGUIController>()); }
    }

    public SpriteGUIWidget WidgetUnderMouse
    {
      get
      {
        Camera cam = Camera.main;
        if (cam == null || Input.touchCount == 0) return null;
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        return GetComponentsInChildren<SpriteGUIWidget>()
          .Where(w => w.CollisionMode != SpriteGUIWidget.CollisionModes.None && w.GetComponent<Collider>() != null)
          .Select(w => { RaycastHit hit; bool got = w.GetComponent<Collider>().Raycast(ray, out hit, float.PositiveInfinity); return new { w, got, hit.distance }; })
          .Where(x => x.got).OrderBy(x => x.distance).Select(x => x.w).FirstOrDefault();
      }
    }
  }

  /// <summary>
  /// Plain stand-in of a sprite GUI widget: whether touches hit its collider.
  /// </summary>
  public class SpriteGUIWidget : MonoBehaviour
  {
    public enum CollisionModes { None, Box }

    public CollisionModes CollisionMode = CollisionModes.Box;
  }
}
