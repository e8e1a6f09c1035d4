using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// One clip of an object's Animation.
  /// </summary>
  public class AnimBasic
  {
    private Animation _animation;
    private string _clipName;

    public static AnimBasic Create(GameObject target, string clipName)
    {
      return new AnimBasic { _animation = target.GetComponent<Animation>(), _clipName = clipName };
    }

    public AnimationState state
    {
      get { return _animation == null ? null : _animation[_clipName]; }
    }

    public bool isPlaying
    {
      get { return _animation != null && _animation.IsPlaying(_clipName); }
    }
  }

  public static class Anim
  {
    /// <summary>
    /// Plays a clip of the target's Animation at speed (a negative speed plays it backward) with
    /// the wrap mode, cross-fading or not, from its start (its end when backward) when rewind is
    /// set; the sound, if any, plays at soundVolume.
    /// </summary>
    public static AnimBasic PlayWithSound(GameObject target, string clipName, float speed, bool crossFade, WrapMode wrapMode, float soundVolume, AudioClip sound, bool rewind)
    {
      AnimBasic basic = AnimBasic.Create(target, clipName);
      AnimationState state = basic.state;
      if (state == null)
      {
        Debug.LogWarning("Anim: " + target.name + " has no clip " + clipName);
        return basic;
      }

      state.speed = speed;
      state.wrapMode = wrapMode;
      if (rewind)
      {
        state.time = speed >= 0f ? 0f : state.length;
      }

      Animation animation = target.GetComponent<Animation>();
      if (crossFade) animation.CrossFade(clipName);
      else animation.Play(clipName);

      if (sound != null)
      {
        MgAudioHelper.Click(soundVolume, sound);
      }
      return basic;
    }
  }
}
