using UnityEngine;

namespace RENNOVIA.FileStorage
{
  /// <summary>
  /// Where the file storage services live (Resources/Settings/StorageSettings): the OVH endpoint
  /// and account, the Azure endpoint, and the containers the configs and promo bundles are in.
  /// </summary>
  public class StorageSettings : ScriptableObject
  {
    public string ovhEndpoint;
    public string ovhAccount;
    public string azureEndpoint;
    public string appConfigContainer = "appconfig";
    public string crossPromoContainer = "crosspromo";
  }
}
