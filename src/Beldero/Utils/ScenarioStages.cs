namespace Beldero.Utils
{
  /// <summary>
  /// Plain stand-in of the scenario engine's stages (the engine is not part of these scripts):
  /// the names of the events its stages broadcast through the Messenger.
  /// </summary>
  public static class ScenarioStages
  {
    public static class Stage_End
    {
      public const string EventName = "ScenarioStages.Stage_End";
    }
  }
}
