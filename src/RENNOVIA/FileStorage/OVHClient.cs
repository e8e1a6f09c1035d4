namespace RENNOVIA.FileStorage
{
  /// <summary>
  /// The OVH object storage account: files are under PrimaryEndpoint()/container/...
  /// </summary>
  public class OVHClient
  {
    private readonly string _endpoint;

    public OVHClient(string endpoint, string account)
    {
      _endpoint = endpoint;
      Account = account;
    }

    public string Account { get; private set; }

    public string PrimaryEndpoint()
    {
      return _endpoint.TrimEnd('/') + "/AUTH_" + Account;
    }
  }
}
