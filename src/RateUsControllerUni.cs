/*
 * Manages the rate-us dialog's lifetime. Awake raises the ReviewView flag, disables TouchKit
 * gestures, logs an "open" analytics event and places the dialog 15 units in front of the main
 * camera along z. OnDestroy broadcasts "CloseRateUs" only when a listener is registered, then
 * clears the flag and re-enables gestures.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class RateUsControllerUni : MonoBehaviour
{
	private void Awake()
	{
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= MageAppUIViewMode.ReviewView;
		TouchKit.enabledGestureRecognizers( false );

		string analyticsKey = AnalyticsKey.Create( new RennoviaAnalyticsKey( "rw", "request" ).SetStore() );
		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent( analyticsKey, new Dictionary< string, object > { { "action", "open" } } );

		transform.position = new Vector3(
			Camera.main.transform.position.x,
			Camera.main.transform.position.y,
			Camera.main.transform.position.z + 15);
    }

	private void Start()
	{
		// Korean titles get tighter line spacing.
		if( GlobalSingletonBehaviour<AppState>.instance.currentLang == MageAppUILang.ko )
		{
			TextMeshPro title = gameObject.FindChild( "titleBanner" ).GetComponent<TextMeshPro>();
			title.lineSpacing = -8.5f;
		}
	}
	
	private void OnDestroy()
	{
		if( Messenger.eventTable.ContainsKey( "CloseRateUs" ) ) Messenger.Broadcast( "CloseRateUs" );

		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~MageAppUIViewMode.ReviewView;
		TouchKit.enabledGestureRecognizers( true );
	}
}
