/// <summary>
/// A control of the IAP view: it asks the IAP proxy to close the view, or for its action (restore the
/// purchases, buy the view's product).
/// </summary>
public class IAPViewBtn : ButtonWidget
{
  public bool close;
  public IAPAction action;

  protected override void DoTouch()
  {
    if (close) Messenger.Broadcast("mg_iapCloseUIView", false);
    else Messenger.Broadcast("mg_iapAction", action, string.Empty);
  }
}
