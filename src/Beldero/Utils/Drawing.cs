// Plain stand-in of the drawing engine (not part of these scripts): its settings, drawables and
// screenshot state, as far as the drawing screen's GUI uses them.
using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// Plain stand-in of the drawing engine's settings (the engine is not part of these scripts): the
  /// marker the child draws with and the zone fade times.
  /// </summary>
  public class ContourAnalyzisSettings : MonoBehaviour
  {
    public static ContourAnalyzisSettings Instance { get; private set; }

    public Color32 MarkerColor = new Color32(255, 255, 255, 0);
    public bool MarkerIsEraser;
    public float ZoneFadeDuration = 1f;
    public float ZoneFadeDurationArrow = 0.3f;
    public float DelayBeforeAccept = 1f;

    private void Awake()
    {
      Instance = this;
    }
  }

  /// <summary>
  /// Plain stand-in of a drawable of the drawing engine: it lives until it is won.
  /// </summary>
  public class ContourDrawable : MonoBehaviour
  {
    public bool IsLiving = true;

    public void AutoWin()
    {
      IsLiving = false;
      Debug.Log("ContourDrawable: " + name + " won");
    }
  }

  /// <summary>
  /// Plain stand-in of the screenshot maker: 0 while no screenshot is being encoded.
  /// </summary>
  public class Screenshotter : MonoBehaviour
  {
    public static int ScreenshotEncodingState;
  }
}
