/*
 * Global singleton that shows a switch-app view when the full-version app named in AppSettings is
 * installed. It listens on "mg_fvtAction" to create, close or open, and on "mg_pnsNotification" to
 * note that a push was opened. AsyncTrackApp is guarded by _lockAsyncTap and _uiView; it clears
 * root scene objects and then instantiates the view. Closing logs analytics and restarts,
 * destroying root objects and reloading scene 0 after a delay. Resuming from pause repeats the
 * check, or closes the view if the app is no longer installed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using RENNOVIA;

public class FVTSwitchAppController : GlobalSingletonBehaviour< FVTSwitchAppController > 
{
  /// <summary>
  /// Used as a count of seconds by the restart delay in RestartLevel.
  /// </summary>
  public const int waitAsyncSeconds = 3;
  private string _afvUrl = string.Empty;
  GameObject _uiView;
  bool _lockAsyncTap;

  /// <summary>
  /// Because the field is static, its value outlives this instance. DoAwake only auto-shows the
  /// view while it is true, RestartLevel sets it false, and DoDestroy sets it true again.
  /// </summary>
  private static bool __firstParce = true;

  void RestartLevel() {
    // After the first restart, the next DoAwake no longer starts AsyncTrackApp by itself.
    if ( __firstParce ) { __firstParce = false; }

    if ( Messenger.eventTable.ContainsKey( "mg_SysRestartApp" ) ) {
      Messenger.Broadcast( "mg_SysRestartApp" );
    }

    CleanAppObject ();

    // нужен для очистки экрана
    Camera tmpCamera = new GameObject( "TmpCamera", typeof( Camera ) ).GetComponent< Camera >();
    // A culling mask of 0 draws no objects, so the camera only clears the screen to solid white
    // while the scene is torn down.
    tmpCamera.cullingMask = 0;
    tmpCamera.backgroundColor = Color.white;
    tmpCamera.clearFlags = CameraClearFlags.SolidColor;

    // Waits waitAsyncSeconds seconds (3) so the Destroy calls in CleanAppObject finish before state
    // is reset and scene 0 is reloaded.
    StartCoroutine( MgCoroutineHelper.WaitThenCallback( waitAsyncSeconds, () => {
      if( tmpCamera != null ) {
        tmpCamera.gameObject.SetActive( false );
        Destroy( tmpCamera );
        tmpCamera = null;
      }

      var appState = GlobalSingletonBehaviour< AppState >.instance;
      appState.ResetState ();
      SceneManager.LoadScene(0);
    } ) );
  }

  private void CleanAppObject ()
  {
    // FindObjectsOfType returns loaded active objects, so inactive roots are not collected here.
    Transform[] objects = UnityEngine.Object.FindObjectsOfType<Transform>();
    
    if ( objects == null ) {
      return;
    }

    // Only root transforms are selected, and destroying a root also destroys its children. This
    // controller is kept, along with the three named objects and anything named with the _auto_ or
    // _autoGlobal_ prefix.
    GameObject[] spawned = (from item 
                       in objects
                       where item.parent == null && item.gameObject != gameObject && item.gameObject.name != "prime[31]" && item.gameObject.name != "MessengerHelper" && item.gameObject.name != "[DOTween]" && !item.gameObject.name.StartsWith("_auto_") && !item.gameObject.name.StartsWith("_autoGlobal_")
                         select item.gameObject).ToArray();

    if ( spawned == null ) {
      return;
    }

    for (int i = 0, count = spawned.Length; i < count; i++ ) {
      // Destroy takes effect at the end of the frame, so deactivating first hides the object
      // immediately.
      spawned [i].SetActive(false); 
      GameObject.Destroy( spawned[i] );
      spawned[i] = null;
    }
  }

  IEnumerator AsyncTrackApp( int waitFrames ) {
    // There are three early exits: a run is already in progress, the view already exists, or the
    // full-version app is not installed.
    if ( _lockAsyncTap ) {
      yield break;
    }

    if ( _uiView != null ) {
      yield break;
    }
                                                                  
    if ( !SysUtilsProxy.AppIsInstalled( _afvUrl ) ) {
      yield break;
    }

    // The lock is held through the frame waits, so calls from OnAction or OnApplicationPause
    // during that time exit at the first guard.
    _lockAsyncTap = true;

    // DoAwake passes 5 frames here, which leaves time for a push callback to set _pushOpened; the
    // other callers pass 0.
    for ( int i = 0; i < waitFrames; i++ ) {
      yield return null;
    }

    // если было открыто пуш-уведомление - ничего не делаем дальше
    if ( _pushOpened ) {
      // ждем кадров для того, чтобы попасть в цикл AsyncMessageSlider
      for ( int i = 0; i < 10; i++ ) {
        yield return null;
      }
      // Clearing the flag means a push suppresses only this one pass.
      _pushOpened = false;
      _lockAsyncTap = false;
      yield break;
    }

    CleanAppObject ();
    // One frame passes between clearing and creating, so the destroyed objects are gone before the
    // view is instantiated.
    yield return null;
    DoCreateUIView ();
    _lockAsyncTap = false;
  }

  bool _pushOpened;
  /// <summary>
  /// Only the flag matters here; the message and data arguments are ignored.
  /// </summary>
  void OnPushOpened( string message, Dictionary< string, object > data ) {
    // отмечаем, что было открыто пуш-уведомление
    _pushOpened = true;
  }

  void OnAction( FVTAction action ) {
    switch( action ) {
      case FVTAction.CreateUIView: {
          // With 0 frames, the push check runs right after the installation check.
          StartCoroutine( AsyncTrackApp( 0 ) );
      }
        break;
      case FVTAction.CloseUIView: {
          DoCloseUIView ();
      }
        break;
      case FVTAction.OpenApp: {
          DoOpenApp ();
      }
        break;
      default: {
          // Any action value without a case above is logged as an error and otherwise ignored.
          Debug.LogError( "FVTSwitchAppController:OnAction not support " + action );
      }
        break;
    }
  }

  void DoCreateUIView() {
    if ( _uiView != null ) {
      return;
    }

    string path = "UI/SwitchAppUIView";

    // A portrait screen loads the "_P" prefab; for example, 1080x1920 loads
    // "UI/SwitchAppUIView_P".
    if ( Screen.width < Screen.height ) {
      path += "_P";
    }

    Object prefab = Resources.Load( path );

    // A missing prefab returns quietly, without analytics and without a restart.
    if ( prefab == null ) {
      return;
    }

    // track app state YAM
    GlobalSingletonBehaviour< AnalyticsService >.instance.TrackEvent( GetType().Name,
      new Dictionary< string, object >{
        { "action", "create" },
        { "timeSinceStartup", Time.realtimeSinceStartup }
      } );

    _uiView = GameObject.Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;

    // If the loaded asset is not a GameObject, the cast yields null, and the code closes, which
    // also restarts the level.
    if ( _uiView == null ) {
      DoCloseUIView ();
    }
  }

  void DoCloseUIView() {
    // track app state YAM
    GlobalSingletonBehaviour< AnalyticsService >.instance.TrackEvent( GetType().Name,
      new Dictionary< string, object >{
        { "action", "close" },
        { "timeSinceStartup", Time.realtimeSinceStartup }
      } );

    // Clearing the reference lets a later AsyncTrackApp pass its _uiView guard.
    _uiView = null;

    RestartLevel ();
  }

  void DoOpenApp() {
    // If the app is not installed, this closes and restarts instead of trying to open it.
    if ( SysUtilsProxy.AppIsInstalled( _afvUrl ) ) {
      // track app state YAM
      GlobalSingletonBehaviour< AnalyticsService >.instance.TrackEvent( GetType().Name,
        new Dictionary< string, object >{
          { "action", "open" },
          { "timeSinceStartup", Time.realtimeSinceStartup }
        } );

      SysUtilsProxy.OpenApp( _afvUrl, true );
    } else {
      DoCloseUIView ();
    }
  }

  protected override void DoAwake() {
    base.DoAwake();

    string fullVersionAppId = AppSettings.instance.appInfo.fullVersionAppId;

    // выходим если отсутствует Package name полной версии
    if ( string.IsNullOrEmpty( fullVersionAppId ) || fullVersionAppId.Length < 9 ) {
      Destroy( gameObject );
      return;
    }

    Messenger.AddListener< FVTAction >( "mg_fvtAction", OnAction );
    Messenger.AddListener< string, Dictionary< string, object > >( "mg_pnsNotification", OnPushOpened );

    _afvUrl = AppSettings.instance.appInfo.GetFullVersionAppUrl();

    // The auto-show runs only when __firstParce is still true, so it does not repeat after a
    // restart.
    if ( __firstParce && SysUtilsProxy.AppIsInstalled( _afvUrl ) ) {
      StartCoroutine( AsyncTrackApp( 5 ) );
    }
  }

  protected override void DoDestroy() {
    // Each removal is guarded by a ContainsKey check on the event table, so a listener is only
    // removed when its event is registered.
    if ( Messenger.eventTable.ContainsKey( "mg_fvtAction" ) ) {
      Messenger.RemoveListener< FVTAction >( "mg_fvtAction", OnAction );
    }
    if ( Messenger.eventTable.ContainsKey( "mg_pnsNotification" ) ) {
      Messenger.RemoveListener< string, Dictionary< string, object > >( "mg_pnsNotification", OnPushOpened );
    }

    // Resetting the flag lets the next instance's DoAwake auto-show the view again.
    __firstParce = true;
    base.DoDestroy();
  }

  void OnApplicationPause( bool pauseStatus ) {
    // Only resuming, when pauseStatus is false, triggers the check; pausing does nothing.
    if ( pauseStatus ) {
      return;
    }

    if ( SysUtilsProxy.AppIsInstalled( _afvUrl ) ) {
      StartCoroutine( AsyncTrackApp( 0 ) );
    } else if ( _uiView != null ) {
      DoCloseUIView ();
    }
  }
}
