using DeviceStandIn;

namespace RENNOVIA.Services.Android
{
  /// <summary>
  /// Messages between this app and the other apps on the device.
  /// </summary>
  public static class AndroidMessages
  {
    public enum SendAction
    {
      /// <summary>
      /// An app tells the others what was bought in it.
      /// </summary>
      IAPShares,

      /// <summary>
      /// An app asks the others to tell what was bought in them.
      /// </summary>
      IAPShareRequest
    }

    public static void SendMessage(SendAction action, string message)
    {
      Device.SendMessage(action.ToString(), message);
    }

    /// <summary>
    /// What other apps sent for the action; null when nothing was.
    /// </summary>
    public static string[] ReadMessages(SendAction action)
    {
      return Device.ReadMessages(action.ToString());
    }
  }
}
