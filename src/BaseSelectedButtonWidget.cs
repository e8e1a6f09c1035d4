using UnityEngine;

/// <summary>
/// An answer button of a form: a touch on its collider runs the subclass's TouchAction, which
/// ends in DoAction.
/// </summary>
public abstract class BaseSelectedButtonWidget : MonoBehaviour
{
  protected abstract void DoAction();

  private void OnMouseDownMT()
  {
    SendMessage("TouchAction", SendMessageOptions.DontRequireReceiver);
  }
}
