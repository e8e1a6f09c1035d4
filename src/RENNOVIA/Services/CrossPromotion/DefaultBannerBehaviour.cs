/*
 * Fits a default promo banner to the main camera. Start checks the required links, sets the close
 * button's view mode from the banner settings, and records the container's local position and
 * lossy scale while the container is hidden. It then scales and repositions the container and
 * shows it again. AdaptToScreenSize can be called again later; it always scales from those
 * recorded values, then refreshes the lock-screen resizer.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
public class DefaultBannerBehaviour : MonoBehaviour {
    public Transform containerTr;
    public CloseUIView closeComp;
    public AdaptToScreenSize lockScreenResizer;

    private Vector3 _lossyScale;
    private Vector3 _localPos;

    public void AdaptToScreenSize() {
        if (!TestObjectLinks()) {
            return;
        }

        var camera = Camera.main;
        
        var scale = 1.0f;
        float scrAspect;

        // Landscape base scale is orthographicSize/768, raised by aspect/1.33 on wide non-tablets.
        // For example, size 384 and aspect 1.78 give 0.5, then 0.5 × 1.34 ≈ 0.67.
        if (camera.aspect > 1.0f)
        {
            scale = camera.orthographicSize / 768;
            scrAspect = camera.aspect / 1.33f;
            if (scrAspect > 1.1f && !CrossUtils.isTablet) {
                scale *= scrAspect;
            }
        }
        else {
            // In portrait, screens narrower than 0.9 of aspect 0.75 are scaled down on tablets,
            // while phones instead use half the view width (orthographicSize × aspect) divided by
            // 460.
            scale = camera.orthographicSize / 1024;
            scrAspect = camera.aspect / 0.75f;
            if (scrAspect < 0.9f)
            {
                if (CrossUtils.isTablet)
                {
                    scale *= scrAspect;
                }
                else {
                    scale = (camera.orthographicSize * camera.aspect) / 460;
                }
            }
        }
        containerTr.localScale = new Vector3(scale / _lossyScale.x, scale / _lossyScale.y, 1.0f / _lossyScale.z);

        var pos = transform.InverseTransformPoint(Vector3.zero) + Vector3.Scale(_localPos, containerTr.localScale);
        pos.z = containerTr.localPosition.z;
        containerTr.localPosition = pos;
        
        lockScreenResizer.Refresh();
    }
    
    /// <summary>
    /// Checks every link instead of stopping at the first, so one call logs all missing pieces.
    /// </summary>
    private bool TestObjectLinks() {
        var isOk = true;
        if (closeComp == null) {
            LogError("No close button component (CloseUIView) assigned! Fix this!");
            isOk = false;
        }

        if (lockScreenResizer == null) {
            LogError("No lock screen resizer component (AdaptToScreenSize) assigned! Fix this!");
            isOk = false;
        }

        if (containerTr == null) {
            LogError("No container object assigned! Fix this!");
            isOk = false;
        }

        if (Camera.main == null) {
            LogError("No Main Camera on this scene! Script needs it!");
            isOk = false;
        }

        return isOk;
    }
    
    private void LogError(params object[] text) {
        CrossLogger.LogErrorMsg("CPDefaultBanner", text);
    }
    
    private void Start () {
        if (!TestObjectLinks()) {
            return;
        }

        closeComp.UIViewMode = AppSettings.instance.promo.bannerSettings.uiViewMode;
        
        containerTr.gameObject.SetActive(false);
        
        _localPos = containerTr.localPosition;
        _lossyScale = containerTr.lossyScale;

        AdaptToScreenSize();
        
        containerTr.gameObject.SetActive(true);
    }
}
}
