using System.IO;
using UnityEngine;

public static class MgUnityHelper
{
  /// <summary>
  /// The Mage platform of the running player.
  /// </summary>
  public static MageAppPlatform platform
  {
    get
    {
      switch (Application.platform)
      {
        case RuntimePlatform.Android: return MageAppPlatform.android;
        case RuntimePlatform.IPhonePlayer: return MageAppPlatform.ios;
        default: return MageAppPlatform.standalone;
      }
    }
  }

  /// <summary>
  /// Loads subPath + assetName from Resources (the extension names the file in the editor);
  /// throws when the asset is missing.
  /// </summary>
  public static T CreateFromResources<T>(string subPath, string assetName, string extension) where T : Object
  {
    T asset = Resources.Load<T>(subPath + assetName);
    if (asset == null)
    {
      throw new FileNotFoundException("No asset in Resources: " + subPath + assetName + extension);
    }
    return asset;
  }
}
