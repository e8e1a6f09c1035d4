/// <summary>
/// Messenger events of the UI views; each carries the view's MageAppUIViewMode (ShowUIView also
/// whether the view could be created).
/// </summary>
public static class MageAppUIViewEvent
{
  public const string BeforeCreateUIView = "MageAppUIViewEvent.BeforeCreateUIView";
  public const string CancelCreateUIView = "MageAppUIViewEvent.CancelCreateUIView";
  public const string ShowUIView = "MageAppUIViewEvent.ShowUIView";
  public const string CloseUIView = "MageAppUIViewEvent.CloseUIView";
  public const string AfterCloseUIView = "MageAppUIViewEvent.AfterCloseUIView";
  public const string breakCloseUIView = "MageAppUIViewEvent.breakCloseUIView";
}
