/*
 * Runs an exit confirmation form. While the form exists, it adds the DummyView flag to the app UI
 * view mode and turns off TouchKit gesture recognizers, and OnDestroy puts both back. Opening,
 * exiting and closing each log an analytics event under the same key, told apart by its "action"
 * value. SelectAnswer takes a single answer: ExitGame quits the application, and any other answer
 * destroys the form.
 */
using System.Collections.Generic;
using UnityEngine;
using RENNOVIA;

public class ExitFormControllerUni : BaseParentalGateController
{
  private bool _answerDone;

  public void SelectAnswer( ExitFormSelectAnswer.ExitFormAnswerType answer ) {
    // Once an answer is taken, later calls return here, so a second tap cannot log a second event
    // or quit after a close.
    if ( _answerDone || _isDestroying ) {
      return;
    }
    MgAudioHelper.Click();

    _answerDone = true;
    if ( answer == ExitFormSelectAnswer.ExitFormAnswerType.ExitGame ) {
      string analyticsKey = AnalyticsKey.Create( new RennoviaAnalyticsKey("as", "butExit")
          .SetStore() );
      // track app state YAM
      GlobalSingletonBehaviour< AnalyticsService >.instance.TrackEvent( analyticsKey,
        new Dictionary< string, object >{
          { "action", "exit" }
        } );

      Application.Quit();
    } else {
      string analyticsKey = AnalyticsKey.Create( new RennoviaAnalyticsKey("as", "butExit")
          .SetStore() );

      // track app state YAM
      GlobalSingletonBehaviour< AnalyticsService >.instance.TrackEvent( analyticsKey,
        new Dictionary< string, object >{
          { "action", "close" }
        } );
      Destroy( gameObject );
    }
  }

  void Awake()
  {
    var state = GlobalSingletonBehaviour< AppState >.instance;
    // The bitwise OR adds only the DummyView bit and keeps any other mode bits that are already
    // set.
    state.uiViewMode = state.uiViewMode | MageAppUIViewMode.DummyView;
    TouchKit.enabledGestureRecognizers( false );

    string analyticsKey = AnalyticsKey.Create( new RennoviaAnalyticsKey("as", "butExit")
        .SetStore() );

    // track app state YAM
    GlobalSingletonBehaviour< AnalyticsService >.instance.TrackEvent( analyticsKey,
      new Dictionary< string, object >{
        { "action", "open" }
      } );
  }

  void OnDestroy()
  {
    var state = GlobalSingletonBehaviour< AppState >.instance;
    // ANDing with the complement clears only DummyView and leaves the other mode bits as they
    // were.
    state.uiViewMode = state.uiViewMode & ~MageAppUIViewMode.DummyView;
    TouchKit.enabledGestureRecognizers( true );
  }
}
