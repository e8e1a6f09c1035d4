using System.Collections.Generic;

/// <summary>
/// A button that leads out of the app (a store or review page); its analytics event is named after
/// the button's class and carries uaData.
/// </summary>
public class BaseOpenUrlButton : ButtonWidget
{
  protected Dictionary<string, object> uaData = new Dictionary<string, object>();

  protected string _uaOpenUrlEvent;

  protected override void DoAwake()
  {
    _uaOpenUrlEvent = GetType().Name;
  }
}
