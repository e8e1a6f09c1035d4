using UnityEngine;

namespace Beldero.Utils
{
  /// <summary>
  /// A widget that reacts to a tap on it (or TriggerReaction) for reaction.duration seconds;
  /// ReactionEnded is true in the frame the reaction ends. A Locked widget does not react.
  /// </summary>
  public abstract class WidgetReaction : MonoBehaviour
  {
    public TouchEffectParameters reaction = new TouchEffectParameters();

    public bool Locked;

    private float _time = -1f;

    public bool IsReacting
    {
      get { return _time >= 0f; }
    }

    public bool ReactionEnded { get; private set; }

    public void TriggerReaction()
    {
      if (Locked) return;
      _time = 0f;
      ReactionEnded = false;
    }

    protected abstract bool React(float t);

    protected virtual void Update()
    {
      ReactionEnded = false;
      SpriteGUIWidget widget = SpriteGUIController.Instance == null ? null : SpriteGUIController.Instance.WidgetUnderMouse;
      if (widget != null && widget.gameObject == gameObject && MouseEmulator.Instance.GetButtonDown(0))
      {
        TriggerReaction();
      }
      if (!IsReacting) return;

      _time += Time.deltaTime;
      if (!React(reaction.duration > 0f ? _time / reaction.duration : 1f))
      {
        _time = -1f;
        ReactionEnded = true;
      }
    }
  }

  /// <summary>
  /// Wobbles the widget's scale, on top of its own scale times ExtraScale.
  /// </summary>
  public class WidgetWobbleReaction : WidgetReaction
  {
    public Vector2 ExtraScale = Vector2.one;

    private Vector3 _baseScale;

    private Vector3 scaled
    {
      get { return new Vector3(_baseScale.x * ExtraScale.x, _baseScale.y * ExtraScale.y, _baseScale.z); }
    }

    private void Awake()
    {
      _baseScale = transform.localScale;
    }

    protected override bool React(float t)
    {
      Vector3 scale = scaled;
      bool going = reaction.WobbleReaction(t, ref scale);
      transform.localScale = going ? scale : scaled;
      return going;
    }

    protected override void Update()
    {
      base.Update();
      if (!IsReacting) transform.localScale = scaled;
    }
  }

  /// <summary>
  /// Spins the widget around z, slowing down as the reaction ends.
  /// </summary>
  public class WidgetSwirlReaction : WidgetReaction
  {
    protected override bool React(float t)
    {
      Vector3 angles = transform.localEulerAngles;
      bool going = reaction.SwirlReaction(t, ref angles);
      transform.localEulerAngles = angles;
      return going;
    }
  }
}
