/// <summary>
/// What the full-version switch is asked for ("mg_fvtAction").
/// </summary>
public enum FVTAction
{
  CreateUIView,
  CloseUIView,
  OpenApp
}
