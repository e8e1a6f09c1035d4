using System.Text;

/// <summary>
/// An analytics event name (also used as a remote settings key) built from its parts.
/// </summary>
public class AnalyticsKey
{
  protected readonly string topic;
  protected readonly string key;

  public AnalyticsKey(string topic, string key)
  {
    this.topic = topic;
    this.key = key;
  }

  protected virtual string Build()
  {
    return topic + "_" + key;
  }

  public static string Create(AnalyticsKey analyticsKey)
  {
    return analyticsKey.Build();
  }
}

/// <summary>
/// A key that may carry the store the app is built for and a test mark, for example
/// "cp_icon_google" or "cp_deleteCachedBundles_google_test".
/// </summary>
public class RennoviaAnalyticsKey : AnalyticsKey
{
  private bool _store;
  private bool _test;

  public RennoviaAnalyticsKey(string topic, string key) : base(topic, key)
  {
  }

  public RennoviaAnalyticsKey SetStore()
  {
    _store = true;
    return this;
  }

  public RennoviaAnalyticsKey MarkAsTest()
  {
    _test = true;
    return this;
  }

  protected override string Build()
  {
    StringBuilder builder = new StringBuilder(base.Build());
    if (_store) builder.Append('_').Append(MageAppStore.std.AutoDetect().ConvertToString());
    if (_test) builder.Append("_test");
    return builder.ToString();
  }
}
