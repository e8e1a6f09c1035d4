using UnityEngine;

/// <summary>
/// UI sounds, played on one source kept across scenes.
/// </summary>
public static class MgAudioHelper
{
  private static AudioSource _source;

  /// <summary>
  /// The click (AppSettings.ui.uriClick), or the given clip instead.
  /// </summary>
  public static void Click(float volume = 1f, AudioClip clip = null)
  {
    if (clip == null)
    {
      clip = Resources.Load<AudioClip>(AppSettings.instance.ui.uriClick);
    }
    if (clip == null) return;

    if (_source == null)
    {
      GameObject go = new GameObject("_auto_MgAudioHelper");
      Object.DontDestroyOnLoad(go);
      _source = go.AddComponent<AudioSource>();
    }
    _source.PlayOneShot(clip, volume);
  }
}
