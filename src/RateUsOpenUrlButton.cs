/*
 * Rate button that opens the store review. When the parental gate setting is on, it shows the gate
 * first. Only a correct answer records the app as rated, opens the review and destroys UIView; a
 * wrong answer or closing the gate just logs analytics and leaves the dialog open. Without the
 * gate, the button rates and opens the review directly.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class RateUsOpenUrlButton : BaseOpenUrlButton
{	
	[FullInspector.InspectorCategory( "Action" )]
	public GameObject UIView;
	
	#region Inherited from BaseOpenUrlButton
	protected override void DoTouch()
	{
		int forceOpen = RemoteSettings.GetInt( "ANDROID_FORCIBLY_OPEN_STORE", 1);

		forceOpen = 1;
		Debug.Log( "SASA" );
		if ( widgetSettings.parentalGate )
		{
			string analyticsKey = AnalyticsKey.Create( new RennoviaAnalyticsKey( "rw", "request" ).SetStore() );

			GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(
				( p ) => {
					GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent( analyticsKey, new Dictionary< string, object > { { "action", "good_answer" } } );
					// This PlayerPrefs key marks the app as rated.
					PlayerPrefs.SetString( "Total/RENNOVIA/AppRated", "True" );
					ReviewRequestProxy.OpenReview();
					Destroy( UIView );
				},
				( r ) => {
					GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent( analyticsKey, new Dictionary< string, object > { { "action", "bad_answer" } } );
				},
				( c ) => {
					GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent( analyticsKey, new Dictionary< string, object > { { "action", "close" } } );
				}
			);			
		}
		else
		{
			PlayerPrefs.SetString( "Total/RENNOVIA/AppRated", "True" );
			ReviewRequestProxy.OpenReview();
			Destroy( UIView );
		}
	}
	#endregion // Inherited from BaseOpenUrlButton
}
