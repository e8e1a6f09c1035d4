/*
 * Button widget that links to another app, identified by appKey. It shows one of two link objects
 * depending on whether that app is installed, reports show and touch analytics, and on touch opens
 * the app, first going through the parental gate when the widget settings require it. Installed
 * state is read from the shared app-identifiers controller at start and on each touch. It can also
 * be pushed by the mg_adChangeStateAppLink message, which is subscribed in DoAwake and removed in
 * DoDestroy when addListenerRefreshAppLink is set.
 */
using System;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;
using FullInspector;

using RENNOVIA.Services.DynamicLinks;
/// <summary>
/// Кнопка для работы с dynamic link на приложения
/// </summary>
public class OpenAppLinkButton : ButtonWidget {

    /// <summary>
    /// Используется для формирования статистики программ продвижения. Значение по умолчанию - other.
    /// </summary>
    [InspectorCategory("Action")]
    [InspectorTooltip("Используется для формирования статистики программ продвижения. Значение по умолчанию - other.")]
    public MageAppReferalsSource referalsSource = MageAppReferalsSource.Other;
	/// <summary>
	/// Key that identifies the target app in every call to the app-identifiers controller, and that
	/// incoming state messages are matched against.
	/// </summary>
	[InspectorMargin(16)]
	[InspectorCategory("Action")]
	public string appKey; 

	/// <summary>
	/// Имя события аналитики, отправляемого с данными по кнопке. 
    /// Значение по умолчанию - rennovia.<store>.cp.appLinkButton
	/// </summary>
	[InspectorCategory("Action")]
	[InspectorTooltip("Имя события аналитики, отправляемого с данными по кнопке. Значение по умолчанию - rennovia.<store>.cp.appLinkButton")]
	public string uaEvent;

    /// <summary>
    /// если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets
    /// </summary>
    [InspectorMargin(16)]
    [InspectorCategory("Action")]
    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    public bool ignoreLockWidget = false;

    /// <summary>
    /// Это GameObject включится, если приложение установлено на устройстве
    /// </summary>
    [InspectorCategory("Action")]
    [InspectorTooltip("Этот GameObject включится, если приложение установлено на устройстве")]
    public GameObject localAppLink;

    /// <summary>
    /// Это GameObject включится, если приложение не установлено на устройстве
    /// </summary>
    [InspectorCategory("Action")]
    [InspectorTooltip("Этот GameObject включится, если приложение не установлено на устройстве")]
    public GameObject storeAppLink;
	
	/// <summary>
	/// Read in both DoAwake and DoDestroy, so it must keep the same value for the object's lifetime
	/// for the subscribe and unsubscribe to match.
	/// </summary>
	[InspectorCategory("Action")]
	public bool addListenerRefreshAppLink = true;

	AppsIdentifiersContoller _appsIdentifiersController;
    private bool _appIsInstalled;

    /// <summary>
    /// Setter only. Besides storing the flag, it swaps which link object is visible and turns the
    /// parental gate off when the app is installed or the device is a TV; nothing here turns the
    /// gate back on.
    /// </summary>
    protected bool appIsInstalled {
        set {
            _appIsInstalled = value;
            if (localAppLink != null) localAppLink.SetActive(_appIsInstalled);
            if (storeAppLink != null) storeAppLink.SetActive(!_appIsInstalled);
            if (_appIsInstalled)
            {
                // hide parental gate
                widgetSettings.parentalGate = false;
            }
            else
            {
                if (SysUtilsProxy.isTV)
                {
                    // hide parental gate
                    widgetSettings.parentalGate = false;
                }
            }
        }
    }

	string _uaEventType {
		get { return !string.IsNullOrEmpty (uaEvent) ? uaEvent : CPAnalytics.defaultAppLinkEvent; }
	}

	/// <summary>
	/// Messages for other apps are ignored, and only a matching key updates the visible state.
	/// </summary>
	void OnRefreshAppLink (string a_appKey, bool isInstalled) {
		if(appKey == a_appKey) {
			appIsInstalled = isInstalled;
		}
	}

    protected override void DoAwake() {
        _appsIdentifiersController = GlobalSingletonBehaviour<AppsIdentifiersContoller>.instance;
		if(addListenerRefreshAppLink) {
			Messenger.AddListener<string, bool>("mg_adChangeStateAppLink", OnRefreshAppLink);
		}
    }

    protected override void DoStart() {
        appIsInstalled = _appsIdentifiersController.IsInstalled(appKey, true);
        _appsIdentifiersController.SendAnalytics(_uaEventType, "show", appKey, appKey);
    }

    protected override bool DoBreakTouch() {
        // && binds tighter than ||, so touch is blocked when the widget is locked and not ignoring
        // locks, or whenever canExecute is false.
        return !ignoreLockWidget && AppState.instance.lockWidgets
            || !widgetSettings.canExecute;
    }
    
    protected override void DoTouch() {
        // open app
        appIsInstalled = _appsIdentifiersController.IsInstalled(appKey, true);
        _appsIdentifiersController.SendAnalytics(_uaEventType, "touch", appKey, appKey);

        // The installed state is refreshed just above, so this check sees the gate already cleared
        // for an installed app.
        if (widgetSettings.parentalGate) {
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(_ => {
				_appsIdentifiersController.OpenApp(appKey, _uaEventType, referalsSource);

            });
        }
        else
        {
			_appsIdentifiersController.OpenApp(appKey, _uaEventType, referalsSource);
        }
    }

	protected override void DoDestroy() {
		if(addListenerRefreshAppLink && Messenger.eventTable.ContainsKey("mg_adChangeStateAppLink")) {
			Messenger.RemoveListener<string, bool>("mg_adChangeStateAppLink", OnRefreshAppLink);
		}
    }
}
