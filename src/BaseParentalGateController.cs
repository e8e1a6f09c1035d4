using System;
using UnityEngine;

/// <summary>
/// A gate's controller: it calls the callbacks it was given when the gate is passed, failed or
/// closed (a gate given no close callback treats a close as a failure).
/// </summary>
public class BaseParentalGateController : MonoBehaviour
{
  protected bool _isDestroying;

  private Action<MonoBehaviour> _success;
  private Action<MonoBehaviour> _reject;
  private Action<MonoBehaviour> _close;

  public void SetCallbacks(Action<MonoBehaviour> success, Action<MonoBehaviour> reject, Action<MonoBehaviour> close)
  {
    _success = success;
    _reject = reject;
    _close = close;
  }

  protected void OnParentalGateSuccess(MonoBehaviour sender)
  {
    if (_success != null) _success(sender);
  }

  protected void OnParentalGateReject(MonoBehaviour sender)
  {
    if (_reject != null) _reject(sender);
  }

  protected void OnParentalGateClose(MonoBehaviour sender)
  {
    Action<MonoBehaviour> close = _close ?? _reject;
    if (close != null) close(sender);
  }

  /// <summary>
  /// Passes (true) or closes (false) the gate, then removes it.
  /// </summary>
  protected void DoAction(bool success)
  {
    if (_isDestroying) return;
    _isDestroying = true;

    if (success) OnParentalGateSuccess(this);
    else OnParentalGateClose(this);

    Destroy(gameObject);
  }
}
