/*
 * Singleton entry point for screen fades. The static Run overloads raise the fading view flag and
 * hand parameters to the live controller. OnFading creates the fader prefab on first use and
 * forwards the parameters to its MgScreenFader. A fade can also start when a mode is broadcast on
 * "mg_uiRunFading", which DoAwake subscribes to. Stop clears the flag and releases the singleton.
 */
using UnityEngine;
using Mage.Effects;

public class MgScreenFaderController : GlobalSingletonBehaviour< MgScreenFaderController >
{
	public FadingParams fadingParams;
	
	private GameObject _hFader;
	
	#region Public method
	public static void Stop()
	{
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~MageAppUIViewMode.FadingView;
		GlobalSingletonBehaviour<MgScreenFaderController>.Release( false );
	}
	
	public static void Run( FadingParams aFadingParams )
	{
		// The flag is raised before the instance is checked, and lowered again below if no
		// controller exists.
		if( aFadingParams.isAutoSetUIViewMode == true )
		{
			GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= MageAppUIViewMode.FadingView;
		}
		
		MgScreenFaderController __ctrl = GlobalSingletonBehaviour< MgScreenFaderController >.instance;
		if( __ctrl != null )
		{
			// A copy is stored, so later changes to the caller's object do not affect this
			// controller.
			__ctrl.fadingParams = aFadingParams.ShallowCopy();
			
			__ctrl.OnFading( __ctrl.fadingParams.mode );
		}
		else if ( aFadingParams.isAutoSetUIViewMode == true )
		{
			GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~MageAppUIViewMode.FadingView;
		}
	}
	
	public static void Run( MageAppFadingMode mode, float duration = -1 )
	{
		// This overload decides the flag from the AppSettings defaults, while the fader later uses
		// the controller's own fadingParams.
		if( AppSettings.instance.effect.fading.isAutoSetUIViewMode == true )
		{
			GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= MageAppUIViewMode.FadingView;
		}
		
		MgScreenFaderController __ctrl = GlobalSingletonBehaviour< MgScreenFaderController >.instance;
		if( __ctrl != null )
		{
			if( duration > 0 )
			{
				// The new duration stays in fadingParams and applies to later fades too; zero or a
				// negative value keeps the current duration.
				__ctrl.fadingParams.duration = duration;
			}
			
			__ctrl.OnFading( mode );
		}
		else if( AppSettings.instance.effect.fading.isAutoSetUIViewMode == true )
		{
			GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~MageAppUIViewMode.FadingView;
		}
	}
	#endregion // Public method
	
	private void OnFading( MageAppFadingMode fadingMode )
	{
		// The fader object is created on first use and reused afterwards; if the prefab can't be
		// loaded, the call does nothing.
		if( _hFader == null )
		{
			GameObject __prefab = Resources.Load< GameObject >( "UI/MgScreenFader" );
			if ( __prefab != null )
			{
				_hFader = GameObject.Instantiate( __prefab );
			}
			
			if( _hFader == null )
			{
				return;
			}
			
			_hFader.name = "_fvtAuto_" + __prefab.name;
		}
		
		MgScreenFader __fader = _hFader.GetComponent< MgScreenFader >();
		if( __fader == null )
		{
			return;
		}
		
		// Overwrites the stored mode; MgScreenFader.Fading then takes its own copy.
		fadingParams.mode = fadingMode;
		__fader.Fading( fadingParams );
	}
	
	#region Inherited from SingletonBehaviour
	protected override void DoAwake()
	{
		base.DoAwake();
		
		// Starts from a copy of the app-wide fading settings.
		fadingParams = AppSettings.instance.effect.fading.ShallowCopy();
		
		Messenger.AddListener<MageAppFadingMode>( "mg_uiRunFading", new Callback< MageAppFadingMode >( OnFading ) );
	}
	
	protected override void DoDestroy()
	{
		// The listener is removed only while the event key is still registered.
		if( Messenger.eventTable.ContainsKey( "mg_uiRunFading" ) ) 
			Messenger.RemoveListener<MageAppFadingMode>( "mg_uiRunFading", new Callback< MageAppFadingMode >( OnFading ) );
	}
	#endregion // Inherited from SingletonBehaviour
}
