/*
 * Parental gate driven by TouchKit gestures. A two-finger downward pan longer than a screen-scaled
 * threshold calls DoAction(true). A single tap, either on the close box or anywhere else, calls
 * DoAction(false). Awake raises the ParentalGateView flag and starts AsyncInit. On the next frame,
 * AsyncInit turns on multitouch, builds both recognizers, calls
 * TouchKit.enabledGestureRecognizers(false), adds them and then enables just these two. OnDestroy
 * undoes each of these steps, and the callbacks return early once the inherited _isDestroying flag
 * is set.
 */
using UnityEngine;
using System.Collections;

[DisallowMultipleComponent]
public class ParentalGateController : BaseParentalGateController
{
	public Camera workCamera;
	public BoxCollider closeBtnBound;
	
	private bool _isMoving = false;
	private float _startPosY;
	private int _magnitudeMoving;
	
	private TKPanRecognizer _recognizer;
	private TKTapRecognizer _recognizerTap;
	private bool __multiTouchState;
	
	#region Method for Unity
	private void Awake()
	{
		// The threshold is one thirtieth of the screen height, clamped to 16–32 pixels: a height
		// of 1080 gives 36, which becomes 32; a height of 320 gives 10, which becomes 16.
		_magnitudeMoving = Screen.height / 30;
		
		if( _magnitudeMoving < 16 )
		{
			_magnitudeMoving = 16;
		}
		else if( _magnitudeMoving > 32 )
		{
			_magnitudeMoving = 32;
		}

		GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= MageAppUIViewMode.ParentalGateView;
		
		if( workCamera == null )
		{
			workCamera = Camera.main;
		}
		
		if( closeBtnBound == null )
		{
			closeBtnBound = GetComponent< BoxCollider >();
		}

		StartCoroutine( AsyncInit() );
	}
	
	private IEnumerator AsyncInit()
	{
		yield return null;

		// The previous multitouch setting is kept so OnDestroy can restore it.
		__multiTouchState = Input.multiTouchEnabled;
		Input.multiTouchEnabled = true;

		_recognizer = new TKPanRecognizer( 0.5f );
		_recognizer.minimumNumberOfTouches = 2;
		
		_recognizer.gestureRecognizedEvent += ( r ) =>
		{
			if( _isMoving == true )
			{
				return;
			}
			
			_isMoving = true;
			// The start height is taken when the pan is first recognized; later recognitions
			// during the same pan are ignored.
			_startPosY = Input.mousePosition.y;
		};
		
		
		_recognizer.gestureCompleteEvent += ( r ) =>
		{
			if( _isDestroying == true )
			{
				return;
			}
			
			if( _isMoving == true )
			{
				_isMoving = false;
				
				// Screen y grows upward, so a positive difference means the fingers moved down.
				// For example, a start of 500 and an end of 460 with a threshold of 32 passes.
				if( _startPosY - Input.mousePosition.y > _magnitudeMoving )
				{
					DoAction( true );
					return;
				}
			}
			
			_startPosY = 0;
		};
		
		_recognizerTap = new TKTapRecognizer( 0.7f, 6 );
		_recognizerTap.boundaryFrame = new TKRect( 0, 0, Screen.width, Screen.height );
		_recognizerTap.gestureRecognizedEvent += ( r ) =>
		{
			if( _isDestroying == true )
			{
				return;
			}
			
			Vector2 __pos = r.touchLocation();
			
			// A ray from the camera through the tap point is tested against the bounds of the
			// close collider.
			if( closeBtnBound.bounds.IntersectRay( workCamera.ScreenPointToRay( new Vector3( __pos.x, __pos.y ) ) ) )
			{
				if( r.state == TKGestureRecognizerState.Recognized )
				{
					DoAction( false );
				}
				
				return;
			}
			
			// 다중 터치는 IOS의 경우 close 영역을 터치하다가 창 밖에서 손가락을 떼는 경우 OK버튼 반응함.
			//      어차피 다중터치로는 OK버튼이 안 눌리니까 버그는 아니지만
			//      이왕 하는 거 다중 터치를 막자.
			if ( Input.touchCount != 1 )
			{
				r.state = TKGestureRecognizerState.FailedOrEnded;
				return;
			}
			
			if( r.state == TKGestureRecognizerState.Recognized )
			{
				DoAction( false );
			}
		};
		
		TouchKit.enabledGestureRecognizers( false );
		TouchKit.addGestureRecognizer( _recognizer );
		TouchKit.addGestureRecognizer( _recognizerTap );
		
		_recognizer.enabled = true;
		_recognizerTap.enabled = true;
	}
	
    private void OnDestroy()
	{
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~MageAppUIViewMode.ParentalGateView;

		if( _recognizerTap != null )
		{
			TouchKit.removeGestureRecognizer( _recognizerTap );
			_recognizerTap = null;
		}
		
		if( _recognizer != null )
		{
			TouchKit.removeGestureRecognizer( _recognizer );
			_recognizer = null;
		}

		Input.multiTouchEnabled = __multiTouchState;
		TouchKit.enabledGestureRecognizers( true );
    }
	#endregion // Method for Unity
}
