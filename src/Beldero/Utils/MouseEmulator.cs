using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// The pointer as the game reads it: the mouse or the first touch, ignored while UserInput is off
  /// (for example while the IAP view is open).
  /// </summary>
  public class MouseEmulator
  {
    private static MouseEmulator _instance;

    public static MouseEmulator Instance
    {
      get { return _instance ?? (_instance = new MouseEmulator()); }
    }

    public bool UserInput = true;

    public bool GetButtonDown(int button)
    {
      return UserInput && Input.GetMouseButtonDown(button);
    }
  }
}
