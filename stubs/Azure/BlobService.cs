// Stand-in for Azure Storage Services' blob service (an outside client, not served by any
// registry), written from the callers here: the storage client keeps one and knows its endpoint.
namespace Azure.StorageServices
{
    public class BlobService
    {
        readonly string m_Endpoint;
        public BlobService(string endpoint) { m_Endpoint = endpoint; }
        public string PrimaryEndpoint() { return m_Endpoint; }
    }
}
