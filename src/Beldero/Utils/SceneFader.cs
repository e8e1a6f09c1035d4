using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Beldero.Utils
{
  /// <summary>
  /// Loads a scene after fading the screen out: alpha goes from 0 to 1 over fadeTime, then the
  /// scene loads. A load asked for while one fades is ignored.
  /// </summary>
  public class SceneFader : MonoBehaviour
  {
    public float fadeTime = 0.5f;

    public float alpha { get; private set; }

    private bool _fading;

    public void LoadScene(int level)
    {
      if (_fading) return;
      _fading = true;
      StartCoroutine(FadeOutAndLoad(level));
    }

    private IEnumerator FadeOutAndLoad(int level)
    {
      Debug.Log("SceneFader: fading out to scene " + level);
      for (float t = 0f; t < fadeTime; t += Time.deltaTime)
      {
        alpha = t / fadeTime;
        yield return null;
      }
      alpha = 1f;
      Debug.Log("SceneFader: faded out");
      SceneManager.LoadScene(level);
    }
  }
}
