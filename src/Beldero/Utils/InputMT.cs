using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// Multi-touch input: each new touch sends OnMouseDownMT to the object whose collider is under it,
  /// as seen from the main camera.
  /// </summary>
  public class InputMT : MonoBehaviour
  {
    private static InputMT _instance;

    public static InputMT Instance
    {
      get
      {
        if (_instance == null)
        {
          GameObject go = new GameObject("_auto_InputMT");
          DontDestroyOnLoad(go);
          _instance = go.AddComponent<InputMT>();
        }
        return _instance;
      }
    }

    void Update()
    {
      Camera cam = Camera.main;
      if (cam == null) return;

      for (int i = 0; i < Input.touchCount; i++)
      {
        Touch touch = Input.GetTouch(i);
        if (touch.phase != TouchPhase.Began) continue;

        RaycastHit hit;
        if (Physics.Raycast(cam.ScreenPointToRay(touch.position), out hit))
        {
          hit.collider.gameObject.SendMessage("OnMouseDownMT", SendMessageOptions.DontRequireReceiver);
        }
      }
    }
  }
}
