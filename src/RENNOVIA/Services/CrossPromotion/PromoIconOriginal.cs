using System.Collections;
using UnityEngine;


namespace RENNOVIA.Services.CrossPromotion {

// "Original" type, it MUST be attached to original prefab itself.
/// <summary>
/// Promo icon original.
/// 
/// !!! ORIGINAL PREFAB EVENT DELEGATE CALLBACKS !!!
/// Original prefab's callbacks are:
/// - called from the Copy
/// </summary>
public class PromoIconOriginal : PromoPrefabOriginal {


	#region private fields

	/// <summary>
	/// Guards against scheduling a second unload while WaitToUnloadSinceUnused is already pending.
	/// </summary>
	private bool _markedAsUnused = false;
	/// <summary>
	/// Once set it is never cleared, so RequestCopy returns null for the rest of this object's
	/// life.
	/// </summary>
	private bool _destroying = false; // save memory: avoid extra creations of icon copies

	private string _appTag;
	private MageAppUILang _language;

	private PromoIconBounds _bounds;
	private PromoBannerOriginal _banner;

	#endregion


	#region public properties



	/// <summary>
	/// App tag for "Analytics"
	/// </summary>
	public string appTag {
		get {
			return _appTag;
		}
	}


	/// <summary>
	/// Returns language of prefab translation.
	/// </summary>
	public MageAppUILang language {
		get {
			return _language;
		}
	}


	public PromoIconBounds bounds {
		get {
			return _bounds;
		}
	}

	/// <summary>
	/// The banner of current icon
	/// BEST PRACTICE: we want banner creation happens as lazy as possible, so always call this getter
	/// </summary>
	public PromoBannerOriginal banner {
		get {
			if (_banner == null) {
				var bannerObjTr = CrossManager.instance.transform.Find(StringUtils.GetBannerObjName(appTag, language));
				if (bannerObjTr != null) {
					_banner = bannerObjTr.GetComponentInChildren<PromoBannerOriginal>();
				}
			}
			// A banner that was found but is not ready is reported as null, so callers never get a
			// half-configured banner.
			if (_banner == null || !_banner.isReady) {
				return null;
			}
			return _banner;
		}
	}

	#endregion


	#region public methods


	/// <summary>
	/// Init the specified appTag and lang.
	/// It will be called in the next frame after parent active state changed due to discordance of Mono Behaviour's Start() in different scripts.
	/// </summary>
	/// <param name="appTag">App tag.</param>
	/// <param name="lang">Lang.</param>
	public void Init(string appTag, MageAppUILang lang) {
		// assigned already
		if (!string.IsNullOrEmpty(_appTag)) {
			// The first non-empty tag wins; later calls cannot retag or change the language of
			// this original.
			return;
		}
		_appTag = appTag;
		_language = lang;
	}


	/// <summary>
	/// Assigns the loaded banner.
	/// Should be assigned synchronously by PromoContainerCreator (in StartCheckIfAllAssetsLoaded)
	/// </summary>
	/// <param name="bannerCtrlComp">Banner ctrl comp.</param>
	public void AssignLoadedBanner(PromoBannerOriginal bannerCtrlComp) {
		_banner = bannerCtrlComp;
	}


	/// <summary>
	/// Requests copy from bundle.
	/// </summary>
	/// <returns>The the copy we are waiting for</returns>
	public PromoIconCopy RequestCopy() {
		if (_destroying) {
			return null;
		}
		_markedAsUnused = false;
		// A new request cancels a pending unload scheduled by MarkAsUnused.
		StopCoroutine("WaitToUnloadSinceUnused");
		GameObject objCopy = RequestPrefabCopy();
		// RequestPrefabCopy returns the existing copy if there is one, so repeated requests share
		// a single copy object.
		PromoIconCopy copyComponent = CrossUtils.SafeAddComponent<PromoIconCopy>(objCopy);
		copyComponent.ConnectToOriginal(this);
		// Auto enable "Copy" on creation (other way is disabling it dynamically)
		if (AppSettings.instance.promo.iconSettings.autoEnable) {
			objCopy.SetActive(true);
		}
		return copyComponent;
	}


	/// <summary>
	/// Called when the current Copy should be removed
	/// </summary>
	public void RemoveCopy() {
		// With no live copy there is nothing to destroy.
		if (!isActive) {
			return; // HACK: in unity editor calls this function at application exit
		}

		DestroyCopy();
	}


	/// <summary>
	/// Marks as unused. It will exactly called from the "Copy"
	/// </summary>
	public void MarkAsUnused() {
		// ignore if copy is destroyed already (due previos call(s) of this method) or scheduled already by another call
		if (isActive || _markedAsUnused) {
			return;
		}
		_markedAsUnused = true;
		StartCoroutine("WaitToUnloadSinceUnused");
	}


	/// <summary>
	/// Unloads prefab from memory with help of OnDestroy()
	/// </summary>
	public void Unload() {
		// Set first so a RequestCopy arriving during teardown cannot create a new copy.
		_destroying = true; // !!!
		DestroyCopy(); // destroy safe: the copy is disabled
		// Reading banner may look the banner up and returns null when it is not ready, so a banner
		// that is not ready is left in place here.
		if (banner != null) {
			Destroy(banner.gameObject);
		}
		Destroy(gameObject);
	}

	#endregion


	#region prefab changing behaviour

	protected override void ConfigureAnimationAsync() {
		PromoPrefabAnimationSettings animSettings = AppSettings.instance.promo.iconSettings.animation;
		_animationController.ConfigureAsync(
			  animSettings.autoIntro
			, animSettings.autoBackground
			, animSettings.minDelay
			, animSettings.maxDelay
			, animSettings.startWithIntro
		);
	}


	protected override void ChangeHierarchy() {
		Transform mainPrefabTr = transform.GetChild(0);
		// GetChild throws on an index out of range rather than returning null, so this check does
		// not cover a childless root.
		if (mainPrefabTr == null) {
			return;
		}

		GameObject newRootObj = new GameObject(gameObject.name);
		// The new root takes the original's name, and the real prefab moves under it renamed to
		// the touch control name that the later steps search for.
		CrossUtils.SetParent(newRootObj.transform, transform, true);
		CrossUtils.SetParent(mainPrefabTr, newRootObj.transform);
		mainPrefabTr.name = CrossConstants.icoTouchCtrlObjName;
	}


	protected override void ScalePrefabAtStart() {
		Transform promoRendererAnchorObjTr = _prefabRealRootObj.transform.Find(CrossConstants.icoTouchCtrlObjName + "/" + CrossConstants.promoScalingContainerObjName);
		if (promoRendererAnchorObjTr == null) {
			return;
		}
		Transform icoLeftTopAnchorObj = promoRendererAnchorObjTr.transform.Find(CrossConstants.icoLeftTopAnchorObjPath);
		Transform icoRightBottomAnchorObj = promoRendererAnchorObjTr.transform.Find(CrossConstants.icoRightBottomAnchorObjPath);
		if (icoLeftTopAnchorObj == null || icoRightBottomAnchorObj == null) {
			return;
		}

		Vector3 anchorSize = icoRightBottomAnchorObj.position - icoLeftTopAnchorObj.position;
		anchorSize.x = Mathf.Abs(anchorSize.x);
		anchorSize.y = Mathf.Abs(anchorSize.y);

		// Anchors closer than 0.01 on either axis would give a huge or infinite scale, so scaling
		// is skipped.
		if (Mathf.Min(anchorSize.x, anchorSize.y) < 0.01f) {
			return;
		}
		// Uses the smaller of the two axis ratios so the icon fits inside the base size; for
		// example, a base of 2x2 and anchors 4x1 give min(0.5, 2) = 0.5.
		float scaleFactor = CrossConstants.icoBaseSize.x / anchorSize.x < CrossConstants.icoBaseSize.y / anchorSize.y ? CrossConstants.icoBaseSize.x / anchorSize.x : CrossConstants.icoBaseSize.y / anchorSize.y;
		Vector3 realScale = new Vector3(scaleFactor, scaleFactor, 1f);

		Bounds allRenderersBound = CrossUtils.GetBoundsOfObjectGroupInWorldSpace(_prefabRealRootObj);
		if (allRenderersBound.size.z > 0.01f) {
			realScale.z = CrossConstants.icoBaseSize.z / allRenderersBound.size.z;
		}
		// Depth is only ever scaled down, never stretched.
		if (realScale.z > 1f) {
			realScale.z = 1f;
		}

		Vector3 anchorCenter = 0.5f * (icoRightBottomAnchorObj.position + icoLeftTopAnchorObj.position);
		Vector3 promoRendererRealCenter = transform.InverseTransformPoint(new Vector3(anchorCenter.x, anchorCenter.y, allRenderersBound.center.z));
		// Shifts the container so the anchor centre lands on this object's origin once it is
		// scaled.
		promoRendererAnchorObjTr.localPosition = -1f * Vector3.Scale(promoRendererRealCenter, realScale);
		promoRendererAnchorObjTr.localScale = realScale;


		// visual type bounds should be calculated only after icon postioning and scaling
		// because we must be sure the bounds is calculated by most updated values (NOTE: LayoutElement's values are not calculated after changing localScale)
		CPIconRemoteSettings.ParseAnalyticsKey();
		if (CPIconRemoteSettings.enableVisibilityAnalytics && CPIconRemoteSettings.visibilityBoundsType == CPIconRemoteSettings.BoundsType.Visual) {
			_bounds = new PromoIconBounds(
				CrossUtils.GetBoundsOfObjectGroupInWorldSpace(_prefabRealRootObj)
			, _prefabRealRootObj
			, CPIconRemoteSettings.visibilityProportion);
		}

		// Show where icon is received from
		Transform serverMarker = _prefabRealRootObj.transform.Find(CrossConstants.icoTouchCtrlObjName + "/(tech)serverMarker");
		if (serverMarker != null) {
			// position it on top
			serverMarker.position = new Vector3(icoRightBottomAnchorObj.position.x, icoLeftTopAnchorObj.position.y, serverMarker.position.z);
			serverMarker.gameObject.SetActive(true);
		}
	}


	protected override void AddTouchComponents() {
		Transform touchAnchorObjTr = _prefabRealRootObj.transform.Find(CrossConstants.icoTouchCtrlObjName);
		if (touchAnchorObjTr == null) {
			return;
		}

		BoxCollider boxCollider = touchAnchorObjTr.gameObject.AddComponent<BoxCollider>();
		boxCollider.center = Vector3.zero;
		// The collider size is the base icon size, matching the footprint that ScalePrefabAtStart
		// fits the artwork into.
		boxCollider.size = new Vector3(CrossConstants.icoBaseSize.x, CrossConstants.icoBaseSize.y, 1f);

		// Must be calculated only after touchAnchorRenderer.localScale was changed
		if (CPIconRemoteSettings.enableVisibilityAnalytics && CPIconRemoteSettings.visibilityBoundsType == CPIconRemoteSettings.BoundsType.Collider) {
			_bounds = new PromoIconBounds(
				  new Bounds(touchAnchorObjTr.position, boxCollider.size)
				, _prefabRealRootObj
				, CPIconRemoteSettings.visibilityProportion);
		}

		// icons are static and same for all users don't use passing parameters
		OpenUIViewPromo promoIconTapComp = touchAnchorObjTr.gameObject.GetComponent<OpenUIViewPromo>();
		if (promoIconTapComp == null) {
			promoIconTapComp = touchAnchorObjTr.gameObject.AddComponent<OpenUIViewPromo>();
			promoIconTapComp.widgetSettings = new ButtonWidget.ButtonWidgetSettings() {
				touchEffect = AppSettings.instance.promo.iconSettings.touchEffect
			};
			promoIconTapComp.enabled = true;
		}
		// Applied even when the component already existed on the prefab, so icons never show the
		// parental gate.
		promoIconTapComp.widgetSettings.parentalGate = false; // HACK: always disable parental gate for icons

		promoIconTapComp.autoBindUIContainer = AppSettings.instance.promo.bannerSettings.useDefaultUIContainer;
		promoIconTapComp.modeUIView = AppSettings.instance.promo.bannerSettings.uiViewMode;
	}


	#endregion


	#region private methods


	/// <summary>
	/// Waits to unload since unused.
	/// </summary>
	/// <returns>The to unload since unused.</returns>
	private IEnumerator WaitToUnloadSinceUnused() {
		// Unload runs only if no RequestCopy cancels this wait first.
		yield return new WaitForSeconds(GlobalSingletonBehaviour<CrossManager>.instance.unloadUnusedPromoDelay);
		Unload();
	}


	#endregion


}

}
