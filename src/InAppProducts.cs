using System;
using System.Collections.Generic;
using System.Linq;
using RENNOVIA.Services.IAP;
using UnityEngine;

/// <summary>
/// The app's products (Resources/Settings/InAppProducts) and which of them were bought. A product
/// counts as bought only when a purchase of it is stored ("iap.purchase." + product id in
/// MgLocalPrefs); the store's answer writes it.
/// </summary>
public class InAppProducts
{
  [Serializable]
  private class Config
  {
    public List<IAPProduct> products = new List<IAPProduct>();
  }

  public const string purchasePrefsPrefix = "iap.purchase.";
  private const string configPath = "Settings/InAppProducts";
  private const string lastCountryCodeKey = "IAPProxyController_lastCountryCode";

  private static InAppProducts _instance;
  private List<IAPProduct> _products;

  public static InAppProducts instance
  {
    get { return _instance ?? (_instance = new InAppProducts()); }
  }

  /// <summary>
  /// The country of the store account, from the store's meta info.
  /// </summary>
  public MageAppCountryCode CountryCode { get; set; }

  /// <summary>
  /// Reads the products and the last country the store told.
  /// </summary>
  public void DoRunInit()
  {
    TextAsset config = Resources.Load<TextAsset>(configPath);
    _products = config == null ? new List<IAPProduct>() : JsonUtility.FromJson<Config>(config.text).products;

    int country = (int)MageAppCountryCode.UN;
    MgLocalPrefs.instance.GetInt(lastCountryCodeKey, ref country);
    CountryCode = (MageAppCountryCode)country;
  }

  public List<IAPProduct> GetInAppProducts()
  {
    if (_products == null) DoRunInit();
    return _products;
  }

  /// <summary>
  /// The products' names (shortNames) or their store ids.
  /// </summary>
  public List<string> GetAllProductNames(bool shortNames)
  {
    return GetInAppProducts().Select(p => shortNames ? p.name : p.productId).ToList();
  }

  public List<string> GetAllBoughtProductNames(bool shortNames)
  {
    return GetInAppProducts().Where(IsBought).Select(p => shortNames ? p.name : p.productId).ToList();
  }

  /// <summary>
  /// Whether the product, by name or store id, was bought.
  /// </summary>
  public bool GetUnlock(string productName)
  {
    IAPProduct product = GetInAppProducts().FirstOrDefault(p => p.name == productName || p.productId == productName);
    return product != null && IsBought(product);
  }

  private static bool IsBought(IAPProduct product)
  {
    int bought = 0;
    MgLocalPrefs.instance.GetInt(purchasePrefsPrefix + product.productId, ref bought);
    return bought == 1;
  }
}
