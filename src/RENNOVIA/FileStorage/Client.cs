using Azure.StorageServices;
using UnityEngine;

namespace RENNOVIA.FileStorage
{
  /// <summary>
  /// The storage services the app reads from, at the addresses StorageSettings gives.
  /// </summary>
  public static class Client
  {
    private static StorageSettings _settings;
    private static OVHClient _ovhClient;
    private static BlobService _blobService;

    public static StorageSettings settings
    {
      get
      {
        if (_settings == null)
        {
          _settings = MgUnityHelper.CreateFromResources<StorageSettings>("Settings/", "StorageSettings", ".asset");
        }
        return _settings;
      }
    }

    public static OVHClient ovhClient
    {
      get { return _ovhClient ?? (_ovhClient = new OVHClient(settings.ovhEndpoint, settings.ovhAccount)); }
    }

    private static BlobService blobService
    {
      get { return _blobService ?? (_blobService = new BlobService(settings.azureEndpoint.TrimEnd('/'))); }
    }

    /// <summary>
    /// The service the cross promotion's files come from: a BlobService for Azure, else the OVH
    /// client.
    /// </summary>
    public static object StorageServiceForCrossPromo
    {
      get { return Service(AppSettings.instance.FileStorage.StorageForCrossPromo); }
    }

    /// <summary>
    /// The address of the app configs (the dynamic links, the cross promotion, the country config).
    /// </summary>
    public static string AppConfigContainer
    {
      get { return Endpoint(Service(AppSettings.instance.FileStorage.defaultStorage)) + "/" + settings.appConfigContainer; }
    }

    /// <summary>
    /// The address of the promo bundles.
    /// </summary>
    public static string CrossPromoContainer
    {
      get { return Endpoint(StorageServiceForCrossPromo) + "/" + settings.crossPromoContainer; }
    }

    private static object Service(MageAppStorageServices storage)
    {
      return storage == MageAppStorageServices.Azure ? blobService : ovhClient;
    }

    private static string Endpoint(object service)
    {
      BlobService blob = service as BlobService;
      return blob != null ? blob.PrimaryEndpoint() : ((OVHClient)service).PrimaryEndpoint();
    }
  }
}
