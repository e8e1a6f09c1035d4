// Plain stand-in of the voice system (not part of these scripts).
using UnityEngine;

/// <summary>
/// Plain stand-in of the voice system (its voice lines and player are not part of these scripts):
/// a voice prompt asked for after a scene reload is only written to the log when that scene
/// starts.
/// </summary>
public class MainVoiceController : MonoSingleton<MainVoiceController>
{
  private bool _playAfterReload;

  public void PlayAfterSceneReload()
  {
    _playAfterReload = true;
  }

  private void Update()
  {
    if (!_playAfterReload) return;
    _playAfterReload = false;
    Debug.Log("MainVoiceController: voice prompt after the scene reload");
  }
}
