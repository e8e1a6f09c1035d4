/*
 * Drives one full-screen GUITexture fade at a time. Fading stores a copy of the parameters, picks
 * the start and end colors and arms the component. Update then lerps the texture color each frame
 * until the duration has passed. Awake leaves the component suspended, so Update does nothing
 * until Fading is called.
 */
using UnityEngine;
using Mage.Effects;

public class MgScreenFader : MonoBehaviour
{
	public FadingParams _fading;
	
	private GUITexture _guiTexture;
	
	private bool _suspend;
	private bool _isDone;
	
	private bool _start;
	
	private float _startTime;
	private float _endTime;
	private float _duration;
		
	private Color _colorFadeStart;
	private Color _colorFadeEnd;
	
	private AppState _appState;
	
	public void Fading( FadingParams fadingParam )
	{
		_fading = fadingParam.ShallowCopy();
		
		Color __c = _fading.color;
		__c.a = 0;
		
		// Out and OutContinued go from the color at zero alpha to the full color; every other mode
		// runs the reverse.
		if( _fading.mode == MageAppFadingMode.Out || _fading.mode == MageAppFadingMode.OutContinued )
		{
			_colorFadeStart = __c;
			_colorFadeEnd = _fading.color;
			
			_guiTexture.color = __c;
		}
		else
		{
			_colorFadeStart = _fading.color;
			_colorFadeEnd = __c;
			
			_guiTexture.color = _fading.color;
		}
		
		if( _guiTexture.enabled == false )
		{
			_guiTexture.enabled = true;
		}
		
		if( _fading.isAutoSetUIViewMode == true )
		{
			_appState.uiViewMode |= MageAppUIViewMode.FadingView;
		}
		
		_suspend = false;
		// The start time is not taken here; the next Update reads Time.time, so the fade begins on
		// that frame.
		_start = true;
	}
	
	private void Awake()
	{
		_guiTexture = gameObject.GetComponent< GUITexture >();
		_guiTexture.pixelInset = new Rect( 0, 0, Screen.width, Screen.height );
		_guiTexture.color = Color.clear;
		_guiTexture.enabled = false;
		
		_suspend = true;
		_isDone = false;

		_appState = GlobalSingletonBehaviour< AppState >.instance;
	}
	
	private void Update()
	{
		if( _suspend == true )
		{
			return;
		}
		
		if( _start == true )
		{
			_start = false;
			
			_startTime = Time.time;
			_endTime = _startTime + _fading.duration;
			_duration = _endTime - _startTime;
		}
		
		float __curTime = Time.time;
		// A duration of zero or less puts the end time at or before the current time, so the first
		// frame jumps straight to the end color.
		if( __curTime >= _endTime )
		{
			_guiTexture.color = _colorFadeEnd;
			
			_suspend = true;
			
			if( _fading.isAutoSetUIViewMode == true )
			{
				_appState.uiViewMode &= ~MageAppUIViewMode.FadingView;
			}
			
			// Only InOut and Out hide the texture when the fade ends; the other modes leave it
			// enabled and showing the final color.
			if( _fading.mode == MageAppFadingMode.InOut || _fading.mode == MageAppFadingMode.Out )
			{
				_isDone = true;
			}
		}
		else
		{
			// Example: with a duration of 0.5 and 0.25 seconds elapsed, t is 0.5, halfway between
			// the two colors.
			_guiTexture.color = Color.Lerp( _colorFadeStart, _colorFadeEnd, ( __curTime - _startTime ) / _duration );
		}
		
		if( _isDone == true )
		{
			_guiTexture.enabled = false;
			_isDone = false;
		}
	}
}
