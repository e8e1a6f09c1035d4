namespace Services.Analytics
{
  public static class AnalyticsStringExtension
  {
    /// <summary>
    /// Unity Analytics takes string values of at most 100 characters; null becomes empty.
    /// </summary>
    public static string ToUnityAnalytics(this string value)
    {
      if (value == null) return string.Empty;
      return value.Length > 100 ? value.Substring(0, 100) : value;
    }
  }
}
