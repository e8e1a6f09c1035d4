/*
 * A tappable button. After waiting two frames, it registers a full-screen tap recognizer and an
 * any-touch recognizer with TouchKit. A tap whose ray hits this object's collider broadcasts
 * OpenApp on "mg_fvtAction". A tap anywhere else broadcasts CloseUIView, or quits the app if no
 * listener is registered. An optional coroutine wobbles the button at random intervals until a
 * touch arrives. OnDestroy restores the multitouch setting and unregisters both recognizers.
 */
using UnityEngine;
using System.Collections;
using RENNOVIA;

[RequireComponent(typeof(Collider))]
[DisallowMultipleComponent]
public class FVTSwitchAppButton : MonoBehaviour
{
  public float inactivityTime = 2.0f;
  public bool enabledEffect = true;
  public Camera workCamera;

  [Header( "Wobble effect кнопки:" )]
  public TouchEffectParameters touchEffect = new TouchEffectParameters();

  private float _startTime;
  private TKTapRecognizer _recognizerTap;
  private TKAnyTouchRecognizer _recognizer;
  private bool __multiTouchState;
  private Vector3 _initialScale = Vector3.one;
  private bool _isDestroying;
  private bool _isLeaveTouch;
  private Vector2 _mousePos2D;
  private Vector3 _mousePos3D;
  private Collider _collider;
  private Ray _ray;

  IEnumerator AsyncInitRecognizer() {
    // A second run returns here once the tap recognizer exists, so recognizers are never
    // registered twice.
    if ( _recognizerTap != null ) {
      yield break;
    }

    yield return null;
    yield return null;

    // The value saved here is what OnDestroy restores after multitouch is forced on below.
    __multiTouchState = Input.multiTouchEnabled;
    Input.multiTouchEnabled = true;
    // The boundary covers the whole screen, so every tap reaches the handler, and the collider
    // raycast decides between open and close.
    TKRect boundary = new TKRect( 0, 0, Screen.width, Screen.height );
    _recognizer = new TKAnyTouchRecognizer( boundary );

    // Clearing __asyncReaction ends the outer wobble loop at its next check, and _isLeaveTouch
    // ends the inner loop at once, leaving selectedScale applied.
    _recognizer.onEnteredEvent += ( TKAnyTouchRecognizer r ) => {
      _isLeaveTouch = true;
      __asyncReaction = false; // stop the running wobble effect
    };

    _recognizerTap = new TKTapRecognizer( 0.7f, 6.0f );
    _recognizerTap.boundaryFrame = boundary;
    _recognizerTap.gestureRecognizedEvent += ( r ) => {
      if ( _isDestroying ) return;
      _mousePos2D = r.touchLocation();
      _mousePos3D = new Vector3(_mousePos2D.x, _mousePos2D.y, 0f);
      _ray = workCamera.ScreenPointToRay(_mousePos3D);
      RaycastHit hit;
      // The ray only counts hits within 10000 units of the camera.
      if (_collider.Raycast(_ray, out hit, 10000f)) {
        if ( r.state == TKGestureRecognizerState.Recognized ) {
          _isLeaveTouch = true;
          MgAudioHelper.Click(1f);
          if ( Messenger.eventTable.ContainsKey( "mg_fvtAction" ) ) {
            Messenger.Broadcast( "mg_fvtAction", FVTAction.OpenApp );
          }
        }
      }
      else if ( r.state == TKGestureRecognizerState.Recognized ) {
        // Setting _isDestroying makes the guard at the top of this handler ignore any further taps
        // after the close or quit.
        _isDestroying = true;
        _isLeaveTouch = true;
        if ( Messenger.eventTable.ContainsKey( "mg_fvtAction" ) ) {
          Messenger.Broadcast( "mg_fvtAction", FVTAction.CloseUIView );
        } else {
          Application.Quit ();
        }
      }
    };

    TouchKit.addGestureRecognizer( _recognizerTap );
    TouchKit.addGestureRecognizer( _recognizer );
    _recognizer.enabled = true;
    _recognizerTap.enabled = true;
  }

  bool __asyncReaction = false;
  IEnumerator AsyncReactionEffect(){
    // This guard keeps a second coroutine from running alongside the first; the flag is also the
    // loop condition that the any-touch handler clears.
    if (__asyncReaction) {
      yield break;
    }
    __asyncReaction = true;
    bool isReaction = false;
    while (__asyncReaction)
    {
      // With inactivityTime 2, each pause before a wobble is a random float between 2 and 4.1
      // seconds.
      float waitTime = UnityEngine.Random.Range (inactivityTime, inactivityTime + 2.1f);
      yield return new WaitForSeconds (waitTime);
      _startTime = Time.time;
      isReaction = true;

      while (isReaction && !_isLeaveTouch) {
        Vector3 scale = Vector3.Scale (_initialScale, touchEffect.extraScale);
        // t is the elapsed time as a fraction of duration; for example, 0.25 s into a 0.5 s
        // duration gives t = 0.5. The inner loop runs while WobbleReaction returns true.
        float t = (Time.time - _startTime) / touchEffect.duration;
        isReaction = touchEffect.WobbleReaction (t, ref scale);
        if (isReaction) {
          transform.localScale = scale;
        }
        yield return null;
      }

      isReaction = false;
      // After a touch the button stays at selectedScale; otherwise it returns to the scale
      // captured in Awake.
      if (_isLeaveTouch) {
        transform.localScale = touchEffect.selectedScale;
      } else {
        transform.localScale = _initialScale;
      }
    }
  }

  void Awake () {
    // This captures the scale before any wobble changes it, because both wobble resets scale from
    // this value.
    _initialScale = transform.localScale;
    // Kept for OnDestroy in case it runs before AsyncInitRecognizer stores it.
    __multiTouchState = Input.multiTouchEnabled;
    _collider = GetComponent<Collider>();
    // Without an assigned camera, the first entry of Camera.allCameras is used for the raycast.
    if ( workCamera == null && Camera.allCamerasCount >= 1 ) {
      workCamera = Camera.allCameras [0];
    }

    StartCoroutine( AsyncInitRecognizer() );
    if ( enabledEffect ) {
      StartCoroutine( AsyncReactionEffect() );
    }
  }

  void OnDestroy()
  {
    Input.multiTouchEnabled = __multiTouchState;
    if ( _recognizer != null ) {
      TouchKit.removeGestureRecognizer( _recognizer );
    }
    if ( _recognizerTap != null ) {
      TouchKit.removeGestureRecognizer( _recognizerTap );
    }
    // Nulling the references makes the null checks above skip removal if this runs again.
    _recognizer = null;
    _recognizerTap = null;
  }
}
