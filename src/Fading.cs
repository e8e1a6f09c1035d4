using UnityEngine;

/// <summary>
/// A full-screen fade: BeginFade(1) darkens the screen, BeginFade(-1) clears it, at fadeSpeed
/// (alpha per second); it returns how long that takes. One object, kept across scenes.
/// </summary>
public class Fading : MonoBehaviour
{
  private static Fading _instance;

  public float fadeSpeed = 0.8f;
  public Color color = Color.black;

  private int _fadeDir = -1;

  public float alpha { get; private set; }

  public static Fading instance
  {
    get
    {
      if (_instance == null)
      {
        GameObject go = new GameObject("_auto_Fading");
        DontDestroyOnLoad(go);
        _instance = go.AddComponent<Fading>();
      }
      return _instance;
    }
  }

  public float BeginFade(int direction)
  {
    _fadeDir = direction;
    return 1f / fadeSpeed;
  }

  private void Update()
  {
    alpha = Mathf.Clamp01(alpha + _fadeDir * fadeSpeed * Time.deltaTime);
  }
}
