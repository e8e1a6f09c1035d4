/*
 * Fetches the shared AppState instance when the component starts.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
public class DefaultBannerTestTouchEvents : MonoBehaviour {
    private void Start () {
        var appState = GlobalSingletonBehaviour<AppState>.instance;
    }
}
}
