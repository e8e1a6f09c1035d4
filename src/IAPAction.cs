/// <summary>
/// What the IAP view asks the IAP proxy for ("mg_iapAction"): restore the purchases, buy the view's
/// product, or buy a product it picks.
/// </summary>
public enum IAPAction
{
  Restore,
  Purchase,
  PurchasePick
}
