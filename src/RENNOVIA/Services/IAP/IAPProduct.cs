using System;

namespace RENNOVIA.Services.IAP
{
  /// <summary>
  /// A product of the store: the name the game uses for it and its id in the store.
  /// </summary>
  [Serializable]
  public class IAPProduct
  {
    public string name;
    public string productId;
  }
}
