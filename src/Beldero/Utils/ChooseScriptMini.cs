using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// Chosen on the drawing screen: the next scene starts the drawing or the dancing mode.
  /// </summary>
  public class ChooseScriptMini : MonoBehaviour
  {
    public static bool TapDrawing;
    public static bool TapDancing;
  }
}
