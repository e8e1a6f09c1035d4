using UnityEngine;

/// <summary>
/// The gallery's "get the full game" button: it asks for the IAP view of the whole pack, or for
/// the full-version view when the build has no in-app purchases.
/// </summary>
public class GetFullBtn : ButtonWidget
{
  public string productName = "AllPack";

  protected override void DoTouch()
  {
    DependencyTouch();
  }

  private void DependencyTouch()
  {
    GameObject container = GlobalSingletonBehaviour<AppState>.instance.uiContainer;
    string request = AppSettings.instance.iap.enabled ? "mg_iapCreateUIView" : "mg_gfvCreateUIView";
    if (!Messenger.eventTable.ContainsKey(request)) return;

    if (AppSettings.instance.iap.enabled) Messenger.Broadcast(request, productName, container);
    else Messenger.Broadcast(request, container, (GameObject)null);
  }
}
