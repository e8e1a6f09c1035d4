// Plain stand-in of the scenario engine's stages (not part of these scripts).
namespace Beldero.Utils
{
  /// <summary>
  /// Plain stand-in of the scenario engine's stages (the engine is not part of these scripts):
  /// the events its stages raise and the steps of the drawing stage, which the host sets.
  /// </summary>
  public static class ScenarioStages
  {
    /// <summary>
    /// Raised when the scenario steps on by itself, so the GUI shows the next arrow pressed.
    /// </summary>
    public static event System.Action GuiReactionTriggerNext;

    public static void TriggerNext()
    {
      if (GuiReactionTriggerNext != null) GuiReactionTriggerNext();
    }

    public static class Stage_End
    {
      public const string EventName = "ScenarioStages.Stage_End";
    }

    /// <summary>
    /// The drawing stage: a sequence of steps the arrows move through.
    /// </summary>
    public static class Stage_Draw
    {
      public static bool trigger_random_color;
      public static bool IsTransitionaryState;
      public static int SequenceCount = 1;
      public static int SequenceIndex;

      public static bool PrevIsPossible
      {
        get { return SequenceIndex > 0; }
      }

      public static bool NextIsPossible
      {
        get { return SequenceIndex < SequenceCount - 1; }
      }

      public static void PrevSequence()
      {
        if (PrevIsPossible) SequenceIndex--;
      }

      public static void NextSequence()
      {
        if (NextIsPossible) SequenceIndex++;
      }

      /// <summary>
      /// A new drawing starts from its first step.
      /// </summary>
      public static void OnLevelWasLoaded()
      {
        SequenceIndex = 0;
        IsTransitionaryState = false;
      }
    }
  }
}
