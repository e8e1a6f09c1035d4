using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
/// <summary>
/// While this banner exists, its configured UI view mode bit stays set, which pauses the world;
/// destroying the banner clears the bit.
/// </summary>
public class PromoBannerRennoviaEvents : MonoBehaviour
{
	MageAppUIViewMode _modeUIView;

	void Awake()
	{
		// set external UI View mode, and pause the world
		_modeUIView = AppSettings.instance.promo.bannerSettings.uiViewMode;
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= _modeUIView;

		Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.BeforeCreateUIView", _modeUIView);

        if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.ShowUIView"))
        {
            Messenger.Broadcast<MageAppUIViewMode, bool>("MageAppUIViewEvent.ShowUIView", _modeUIView, true);
        }
    }

	void OnDestroy()
	{
		// set external UI View mode, and resume the world
		AppState appState = GlobalSingletonBehaviour<AppState>.instance;
		// Clears only this banner's bit, so other modes that are active at the same time stay set.
		appState.uiViewMode &= ~_modeUIView;
	}
}

}
