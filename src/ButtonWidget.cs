using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A button: a touch on its collider (InputMT's OnMouseDownMT) or a call of Touch() runs DoTouch,
/// unless DoBreakTouch blocks it; the touch effect wobbles the widget.
/// </summary>
public class ButtonWidget : MonoBehaviour
{
  [Serializable]
  public class ButtonWidgetSettings
  {
    /// <summary>
    /// The action waits for the parental gate.
    /// </summary>
    public bool parentalGate;

    public bool canExecute = true;

    public TouchEffectParameters touchEffect;

    /// <summary>
    /// The object that wobbles; the button's own when not set.
    /// </summary>
    public GameObject widget;
  }

  public ButtonWidgetSettings widgetSettings;

  private Coroutine _effect;
  private Vector3 _effectScale;

  public void Touch()
  {
    if (DoBreakTouch()) return;

    PlayTouchEffect();
    DoTouch();
  }

  private void PlayTouchEffect()
  {
    GameObject widget = widgetSettings.widget != null ? widgetSettings.widget : gameObject;
    if (widgetSettings.touchEffect == null || !widget.activeInHierarchy) return;

    if (_effect != null)
    {
      StopCoroutine(_effect);
      widget.transform.localScale = _effectScale;
    }
    _effect = StartCoroutine(Wobble(widget.transform, widgetSettings.touchEffect));
  }

  private IEnumerator Wobble(Transform target, TouchEffectParameters effect)
  {
    _effectScale = effect.initialScale == Vector3.zero ? target.localScale : effect.initialScale;
    Vector3 start = Vector3.Scale(_effectScale, effect.extraScale);
    for (float time = 0f; ; time += Time.deltaTime)
    {
      Vector3 scale = start;
      if (!effect.WobbleReaction(effect.duration > 0f ? time / effect.duration : 1f, ref scale)) break;
      target.localScale = scale;
      yield return null;
    }
    target.localScale = _effectScale;
    _effect = null;
  }

  private void OnMouseDownMT()
  {
    Touch();
  }

  private void Awake()
  {
    DoAwake();
  }

  private void Start()
  {
    DoStart();
  }

  private void OnDestroy()
  {
    DoDestroy();
  }

  protected virtual void DoAwake()
  {
  }

  protected virtual void DoStart()
  {
  }

  protected virtual void DoDestroy()
  {
  }

  /// <summary>
  /// True blocks the touch: by default while the button can't execute or widgets are locked.
  /// </summary>
  protected virtual bool DoBreakTouch()
  {
    return !widgetSettings.canExecute || GlobalSingletonBehaviour<AppState>.instance.lockWidgets;
  }

  protected virtual void DoTouch()
  {
  }
}
