/*
 * A touch widget that opens the cross-promo banner for the icon it sits under. DoTouch checks the
 * widget and AppState, sets this view's bit in the UI view mode, broadcasts BeforeCreateUIView,
 * then calls OverrideOnAction at once or after the parental gate passes; a cancelled gate clears
 * the bit and broadcasts CancelCreateUIView. OverrideOnAction shows the icon's own banner or
 * instantiates the default one from Resources, then reports ShowUIView with whether a banner
 * appeared.
 */
using UnityEngine;
using System;

namespace RENNOVIA.Services.CrossPromotion
{
public class OpenUIViewPromo : OpenUIView
{
	/// <summary>
	/// Static, so it is shared by every instance; setting it blocks touches on all promo widgets
	/// through DoBreakTouch.
	/// </summary>
	public static bool lockPromoTouches = false;

	/// <summary>
	/// Looked up lazily and cached; GetComponentInParent also searches this object, and a miss is
	/// retried on every access.
	/// </summary>
	PromoIconCopy _ctrlComp
	{
		get
		{
			if (_ctrlCompContainer == null)
			{
				_ctrlCompContainer = gameObject.GetComponentInParent<PromoIconCopy>();
			}

			return _ctrlCompContainer;
		}
	}

	PromoIconCopy _ctrlCompContainer;

	protected override bool DoBreakTouch()
	{
		return base.DoBreakTouch() || lockPromoTouches;
	}

	void OverrideOnAction()
	{
        bool isShowed = false;

		// Without a PromoIconCopy the method returns before analytics and before any ShowUIView
		// broadcast.
		if (_ctrlComp == null)
		{
			return;
		}

		_ctrlComp.SendAnalytics("touch");

		if (_ctrlComp.banner == null)
		{
			GameObject origBannerGObj = Resources.Load<GameObject>(AppSettings.instance.promo.bannerSettings.uriDefaultBanner);

			if (origBannerGObj != null)
			{
				GameObject bannerGObj = UnityEngine.Object.Instantiate(origBannerGObj);
				bannerGObj.transform.localScale = Vector3.one;
				bannerGObj.transform.rotation = Quaternion.identity;


				// Prefers the AppState UI container when autoBindUIContainer is set and the
				// container exists, otherwise the container held by PromoBannerOriginal.
				Transform containerTr = (autoBindUIContainer && (GlobalSingletonBehaviour<AppState>.instance.uiContainer != null)) ? GlobalSingletonBehaviour<AppState>.instance.uiContainer.transform : PromoBannerOriginal.containerTr;

				// if has container, show banner there
				if (containerTr != null)
				{
					bannerGObj.transform.parent = containerTr;
					bannerGObj.transform.localPosition = Vector3.zero;
				}
				else
				{
					// else move away from main camera

					Camera mainCam = Camera.main;

					// Without a container the banner sits at x=0, y=0, 15 units past the near clip
					// plane: a camera at z -10 with near plane 0.3 puts it at z 5.3.
					if (mainCam != null)
					{
						bannerGObj.transform.position = new Vector3(0f, 0f, mainCam.transform.position.z + mainCam.nearClipPlane + 15f);
					}
				}

                // get open app link comp & init it
                OpenAppLinkButton appLinkComp = bannerGObj.GetComponentInChildren<OpenAppLinkButton>(true);

                // The link button takes the icon's appTag and has its own parental gate turned
                // off, so the banner's button opens without another gate.
                if (appLinkComp != null)
                {
                    appLinkComp.appKey = _ctrlComp.appTag;
                    appLinkComp.uaEvent = CPAnalytics.bannerDefaultEvent;
                    appLinkComp.referalsSource = MageAppReferalsSource.Cross;

                    appLinkComp.widgetSettings.parentalGate = false;
                }

                isShowed = true;
            }
			else
			{
				Debug.LogError("Can not find default cross promo banner: " + AppSettings.instance.promo.bannerSettings.uriDefaultBanner);

                isShowed = false;
            }
		}
		else
		{
			_ctrlComp.banner.ShowCustomBanner();

            isShowed = true;
        }

        // The broadcast is sent only if that event has an entry in the messenger's table.
        if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.ShowUIView"))
        {
            Messenger.Broadcast<MageAppUIViewMode, bool>("MageAppUIViewEvent.ShowUIView", modeUIView, isShowed);
        }
    }

	AppState _appState;

	protected override void DoTouch()
	{
		if (_appState == null) _appState = GlobalSingletonBehaviour<AppState>.instance;

		// Touches are ignored while the widget cannot execute, another UI view is showing, or
		// widgets are locked.
		if (!widgetSettings.canExecute || _appState.isShowUIView || _appState.lockWidgets)
		{
			return;
		}

		// The flag is ORed in so other view bits stay set; here it is cleared only when the
		// parental gate is cancelled.
		_appState.uiViewMode |= modeUIView;

        RENNOVIA.Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.BeforeCreateUIView", modeUIView);

		if (widgetSettings.parentalGate)
		{
			_appState.parentalGateSvc.CreateUIView((p) =>
			{
				OverrideOnAction();
			},
			(r) =>
			{
				_appState.uiViewMode &= ~modeUIView;

				RENNOVIA.Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.CancelCreateUIView", modeUIView);
			});
		}
		else
		{
			OverrideOnAction();
		}
	}
}

}
