/*
 * Close button for a promo banner copy. On touch it fires the before-close callback, broadcasts
 * the close message, releases the PromoBannerCopy found in its parents, runs the base close
 * action, then broadcasts the after-close message. The parent component is looked up on first use
 * and cached.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
public class CloseUIViewBanner : CloseUIView {
    private AppState _appState;
    private PromoBannerCopy _ctrlCompContainer;
    
    private PromoBannerCopy _ctrlComp {
        get {
            if (_ctrlCompContainer == null) {
                _ctrlCompContainer = gameObject.GetComponentInParent<PromoBannerCopy>();
            }
            return _ctrlCompContainer;
        }
    }
    
    private void OverrideOnAction() {
        _ctrlComp.ReleaseCopy();
        
        OnAction();
    }
    
    protected override void DoTouch() {
        
        if (beforePrefabCloseEvent != null) {
            beforePrefabCloseEvent(this);
        }
        
        Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.CloseUIView", UIViewMode);
        
        OverrideOnAction();
        
        Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.AfterCloseUIView", UIViewMode);
    }
}
}
