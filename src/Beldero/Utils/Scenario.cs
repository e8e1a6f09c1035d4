// Plain stand-ins of the scenario player and the audio system (not part of these scripts).
using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// Plain stand-in of the scenario player (the scenario engine is not part of these scripts):
  /// its variables, which the host sets with SetVar.
  /// </summary>
  public class ScenarioPlayer : MonoBehaviour
  {
    private static readonly Dictionary<string, object> _vars = new Dictionary<string, object>();

    public static void SetVar(string name, object value)
    {
      _vars[name] = value;
    }

    /// <summary>
    /// A variable never set gives defValIfNotDefined, one of another type defVal.
    /// </summary>
    public static bool GetBoolVar(string name, bool defVal, bool defValIfNotDefined)
    {
      object value;
      if (!_vars.TryGetValue(name, out value)) return defValIfNotDefined;
      return value is bool ? (bool)value : defVal;
    }

    public static int GetIntVar(string name, int defVal, bool defValIfNotDefined)
    {
      object value;
      return _vars.TryGetValue(name, out value) && value is int ? (int)value : defVal;
    }
  }

  public static class ScenarioUtils
  {
    public static void PlaySound(AudioClip clip, float volume, float pitch, bool loop, bool voice, Transform follow, System.Action onComplete)
    {
      Audio.PlaySound(clip, volume, pitch, loop, voice, follow, onComplete);
    }
  }

  /// <summary>
  /// Plain stand-in of the audio system (not part of these scripts): a played sound is a log
  /// line, and a group counts the sounds playing in it.
  /// </summary>
  public static class Audio
  {
    public const string GroupName_Voice = "Voice";

    public static void PlaySound(AudioClip clip, float volume, float pitch, bool loop, bool voice, Transform follow, System.Action onComplete)
    {
      if (clip == null) return;
      Debug.Log("Audio: play " + clip.name + (voice ? " as voice" : string.Empty));
    }
  }

  public static class AudioController
  {
    public class Group
    {
      public string name;
      public int SoundsCount;
    }

    private static readonly Dictionary<string, Group> _groups = new Dictionary<string, Group>();

    public static Group GetGroup(string name)
    {
      Group group;
      if (!_groups.TryGetValue(name, out group)) _groups[name] = group = new Group { name = name };
      return group;
    }

    public static void FadeAll(float duration, float volume)
    {
      Debug.Log("AudioController: fade all to " + volume + " in " + duration + " s");
    }
  }

  /// <summary>
  /// Plain stand-in of the voice clips' bundle: the clips in Resources/Audio/Voice.
  /// </summary>
  public class AudioBundle : MonoBehaviour
  {
    public static AudioBundle Instance { get; private set; }

    private void Awake()
    {
      Instance = this;
    }

    public AudioClip GetAudioClip(string name)
    {
      return Resources.Load<AudioClip>("Audio/Voice/" + name);
    }
  }
}
