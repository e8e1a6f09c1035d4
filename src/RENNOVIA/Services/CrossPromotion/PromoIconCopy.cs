using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace RENNOVIA.Services.CrossPromotion {
// "Copy" object which would be attached to a GameObject which instantiated from "Original" GameObject. (Original prefab) -> copy -> copy -> ...
// "Copy" -- runtime object
/// <summary>
/// Promo icon copy.
/// It should be attached to a GameObject which instantiated from original prefab.
/// This function will be called in following order
/// ´  Start()
/// ´  LateUpdate()
/// ´  SendVisibilityAnalytics()
/// </summary>
public class PromoIconCopy : MonoBehaviour {

	#region private fields

	/// <summary>
	/// Set only through ConnectToOriginal; appTag, banner and Start dereference it, so a copy added
	/// without an original fails on first use.
	/// </summary>
	private PromoIconOriginal _original;


	/// <summary>
	/// The field initializer reads AppSettings when the component is added, so the settings
	/// singleton must already exist before RequestCopy adds this component.
	/// </summary>
	private IconMovementType _movementType = AppSettings.instance.promo.iconSettings.movementType;
	private PromoIconBounds _bounds;
	private List<PromoObjectBounds> _overlappingObjects = new List<PromoObjectBounds>();


	/// <summary>
	/// The disabled time > 0: is disabled.
	/// Time.realTimeSinceStartup is accessible even the Time.timeScale = 0
	/// </summary>
	private float _disabledTime = -1f;
	private bool _isVisible;
	/// <summary>
	/// Candidate state that LateUpdate compares against each frame; _isVisible takes its value only
	/// after the wait in WaitToChangeVisibilityState completes.
	/// </summary>
	private bool _newVisibilityState; // is NOT confirmed about changing visibility

	/// <summary>
	/// True only while the WaitToChangeVisibilityState coroutine is pending; read by the debug
	/// drawing to colour the icon as changing state.
	/// </summary>
	private bool _waitingForVisibilityStateUpdate;

	/// <summary>
	/// Both keys stay null when visibility analytics is disabled in Start, which is safe only
	/// because OnDestroy returns early under the same flag.
	/// </summary>
	private string _destroyedTimePrefsKey; // when the icon is destroyed by invoker, just save the current time to the PlayerPrefs
	private string _destroyedVisibilityStatePrefsKey;

	private PromoAnimationBehaviour _animationController;

	#endregion


	#region public properties


	/// <summary>
	/// All copies will have same app tag with the original icon prefab
	/// </summary>
	public string appTag {
		get {
			return _original.appTag;
		}
	}


	/// <summary>
	/// Animation controller found in the children of this copy
	/// </summary>
	public PromoAnimationBehaviour animationController {
		get {
			if (_animationController == null) {
				_animationController = gameObject.GetComponentInChildren<PromoAnimationBehaviour>(); // PromoIconCopy > (copy root) > icon > PromoAnimationBehaviour 
			}
			return _animationController;
		}
	}


	/// <summary>
	/// The banner of current mini-copy
	/// </summary>
	public PromoBannerOriginal banner {
		get {
			return _original.banner;
		}
	}


	private AppSettings.PromoSettings.PromoUsageAnalyticsLog _analyticsLog { get { return AppSettings.instance.promo.promoUsageLog.analytics; } }
	private bool _disableVisibilityAnalytics { get { return !CPIconRemoteSettings.enableVisibilityAnalytics; } } // icon may still be an ad slot even when visibility ad is disabled
	/// <summary>
	/// Static icons never move, so their visibility is not recomputed each frame; LateUpdate and
	/// all the overlap registration methods return early when this is true.
	/// </summary>
	private bool _disableVisibilityCalculations { get { return _disableVisibilityAnalytics || _movementType == IconMovementType.Static; } }


	private PromoCameraBounds _cameraBounds {
		get {
			if (__cameraBounds == null) {
				// Built lazily from Camera.main on first use; the camera is captured once and not
				// re-read if the main camera changes later.
				__cameraBounds = new PromoCameraBounds(Camera.main);
			}
			return __cameraBounds;
		}
	}
	private PromoCameraBounds __cameraBounds;

	#endregion


	#region public methods



	/// <summary>
	/// Calls from original prefab
	/// </summary>
	/// <param name="comp">Comp.</param>
	public void ConnectToOriginal(PromoIconOriginal comp) {
		_original = comp;
	}


	/// <summary>
	/// Just calls RemoveCopy in "_original" to release the copy
	/// So the Original will decide if it should Unload or not 
	/// </summary>
	public void DestroyThisCopy() {
		if (_original != null) {
			_original.RemoveCopy();
		}
	}



#region Transform Setters



	/// <summary>
	/// Sets the scale (local space)
	/// </summary>
	/// <param name="targetScale">Target scale.</param>
	public void SetScale(Vector3 targetScale, bool scaleIsLocal = true) {
		CrossUtils.SetScale(transform, targetScale, scaleIsLocal);
	}


	/// <summary>
	/// Sets the size of icon.
	/// It will change Next-UI components if available (like Rect Transform, LayoutElement)
	/// </summary>
	/// <param name="targetSize">Target size.</param>
	public void SetSize(Vector3 targetSize) {
		CrossUtils.SetSize(transform, CrossConstants.icoBaseSize, targetSize);
	}


	/// <summary>
	/// Sets the position
	/// </summary>
	/// <param name="targetPosition">Target position</param>
	/// <param name="positionIsLocal">If set to <c>true</c> position is local</param>
	public void SetPosition(Vector3 targetPosition, bool positionIsLocal = false) {
		CrossUtils.SetPosition(transform, targetPosition, positionIsLocal);
	}


	/// <summary>
	/// Changes parent without position and scale change
	/// </summary>
	/// <param name="parentTr">Parent tr.</param>
	/// <param name="resetToParent">If set to <c>true</c> reset to parent.</param>
	public void SetParent(Transform parentTr, bool resetToParent = false) {
		CrossUtils.SetParent(transform, parentTr, resetToParent);
	}


	/// <summary>
	/// Changes parent with new position and scale
	/// </summary>
	/// <param name="parentTr">Parent tr.</param>
	/// <param name="localPosition">Local position.</param>
	/// <param name="localScale">Local scale.</param>
	public void SetParent(Transform parentTr, Vector3 localPosition, Vector3 localScale) {
		CrossUtils.SetParent(transform, parentTr, localPosition, localScale);
	}


	public void SetMovementType(IconMovementType newType) {
		_movementType = newType;
	}


#endregion



#region Bounds and overlap management




	/// <summary>
	/// Sets the renderer camera bounds
	/// </summary>
	/// <param name="leftMargin">Left margin.</param>
	/// <param name="rightMargin">Right margin.</param>
	/// <param name="bottomMargin">Bottom margin.</param>
	/// <param name="topMargin">Top margin.</param>
	/// <param name="zMinMargin">Z minus margin. (optional)</param>
	/// <param name="zMaxMargin">Z max margin. (optional)</param>
	public void SetCameraMargins(float leftMargin, float rightMargin, float bottomMargin, float topMargin, float zMinMargin = 0f, float zMaxMargin = 0f) {
		// While calculations are disabled the margins are dropped rather than stored, so enabling
		// them later needs the margins to be set again.
		if (_disableVisibilityCalculations) {
			return;
		}
		_cameraBounds.SetMargins(leftMargin, rightMargin, bottomMargin, topMargin, zMinMargin, zMaxMargin);
	}




	/// <summary>
	/// Adds the static overlapping area.
	/// </summary>
	/// <param name="bounds">Bounds.</param>
	public void AddStaticOverlappingArea(Bounds bounds) {
		if (_disableVisibilityCalculations) {
			return;
		}
		_overlappingObjects.Add(new PromoObjectBounds(bounds));
	}


	/// <summary>
	/// Adds the static overlapping object. (Will be considered as static object, because we only need to calculate bounds once)
	/// </summary>
	/// <param name="gObj">G object.</param>
	/// <param name="includeChildren">If set to <c>true</c> include children.</param>
	public void AddStaticOverlappingObject(GameObject gObj, bool includeChildren = false) {
		// A null object is silently ignored, so it never reaches the overlap list that LateUpdate
		// walks.
		if (_disableVisibilityCalculations || gObj == null) {
			return;
		}
		_overlappingObjects.Add(new PromoObjectBounds(gObj, true, includeChildren));
	}


	/// <summary>
	/// Adds the dynamic overlapping bounds.
	/// </summary>
	/// <param name="bounds">Bounds.</param>
	/// <param name="gObj">G object.</param>
	public void AddDynamicOverlappingBounds(Bounds bounds, GameObject gObj) {
		if (_disableVisibilityCalculations || gObj == null) {
			return;
		}
		_overlappingObjects.Add(new PromoObjectBounds(bounds, gObj));
	}


	/// <summary>
	/// Adds the dynamic overlapping object.
	/// </summary>
	/// <param name="gObj">The G object.</param>
	/// <param name="includeChildren">Include Children</param>
	public void AddDynamicOverlappingObject(GameObject gObj, bool includeChildren = false) {
		if (_disableVisibilityCalculations || gObj == null) {
			return;
		}
		_overlappingObjects.Add(new PromoObjectBounds(gObj, false, includeChildren));
	}


	/// <summary>
	/// Sends the analytics when the icon becomes visible
	/// </summary>
	public void SendVisibilityAnalytics() {
		if (_disableVisibilityAnalytics) {
			return;
		}
		SendAnalytics("visible");
	}


	/// <summary>
	/// Sends the analytics of in-game promo action
	/// </summary>
	/// <param name="action">Action.</param>
	public void SendAnalytics(string action) {
		// Every icon event carries the action and the app tag; "show" comes from Start and
		// "visible" from a confirmed visibility change.
		var eventName = CPAnalytics.iconEvent;
		var eventData = new Dictionary<string, object> {
			{ "action", action },
			{ "tag", appTag }
		};

		// IMPORTANT NOTE: mind that this method (SendAnalytics) will be called not frequently (only when we need to send something)
		// so no need to optimize if-else checks below
		if (_analyticsLog.enabled) {
			CPAnalytics.SendEventAndLog(eventName, eventData, _analyticsLog.messageColor);
		}
		else {
			CPAnalytics.SendEvent(eventName, eventData);
		}
	}
	#endregion








	#endregion


	#region private methods



	/// <summary>
	/// wait for a moment and try to change visibility state (predefined time)
	/// </summary>
	/// <returns>The visibility state async.</returns>
	private void ChangeVisibilityStateAsync(bool isVisible) {
		_newVisibilityState = isVisible;
		// StopCoroutine by name only stops coroutines started by name, so both calls must keep
		// using the string form for the restart to replace the pending wait.
		StopCoroutine("WaitToChangeVisibilityState"); // we need just ONE waiter regardless of how many times we changed visibility state
		StartCoroutine("WaitToChangeVisibilityState");
	}


	/// <summary>
	/// Waits to change visibility state and try to change visibility state (predefined time)
	/// </summary>
	/// <returns>The change visibility state.</returns>
	private IEnumerator WaitToChangeVisibilityState() {
		_waitingForVisibilityStateUpdate = true; // icon is changing between visibility states right now
		yield return new WaitForSeconds(CPIconRemoteSettings.visibilityMinTime);
		_waitingForVisibilityStateUpdate = false;
		// If the state flipped and flipped back during the wait, nothing is confirmed and no event
		// is sent.
		if (_isVisible == _newVisibilityState) { // we restore the visibility state, cancel a change
			yield break;
		}
		_isVisible = _newVisibilityState; // making the change "confirmed"

		// send an analytics (it shows that icon becomes visible) -- event with the help of coroutine will be called even in last frame before destroying
		if (_isVisible) { // we need it ONLY icon is becoming visible, not vise versa
			SendVisibilityAnalytics();
		}
	}


	/// <summary>
	/// A saved visible state is kept only if the gap was shorter than visibilityMinTime; for
	/// example, with a 2 s minimum and 5 s away the icon starts hidden and must stay visible
	/// another 2 s before "visible" is reported again.
	/// </summary>
	private void SetVisibilityOnStartOrEnable(bool savedStateIsVisible, float timeDifference) {
		if (savedStateIsVisible) {
			if (timeDifference >= CPIconRemoteSettings.visibilityMinTime) {
				// icon themselves should become visible with the help of coroutine
				_isVisible = false;
				ChangeVisibilityStateAsync(true);
			}
			else {
				_isVisible = true;
				_newVisibilityState = true;
			}
		}
		else {
			_isVisible = false;
			ChangeVisibilityStateAsync(true);
		}
	}


	private void OnEnable() {
		if (_disableVisibilityAnalytics) {
			return;
		}
		// HACK: once the EnableIcon will be called at the same time as DisableIcon (in one frame)
		// it might cause wrong _disabledTime which may equals zero sometimes...
		if (_disabledTime > 0f) {
			// _disabledTime stays at -1 until the first OnDisable, so the first enable after Start
			// is skipped here and Start sets the state instead.
			SetVisibilityOnStartOrEnable(_isVisible, Time.realtimeSinceStartup - _disabledTime);
		}
	}





	#endregion

	#region mono behaviour
	private void Start() {
		if (AppSettings.instance.promo.iconSettings.autoEnable) {
			animationController.Run();
		}

		// obligatory to send this type of event - even visibility analytics is disabled
		if (CPIconRemoteSettings.enableShowAnalytics) {
			SendAnalytics("show");
		}

		if (_disableVisibilityAnalytics) {
			return;
		}
		// Uses the bounds measured on the original; when the bounds type setting matches neither
		// Visual nor Collider these may be null, which LateUpdate would dereference.
		_bounds = new PromoIconBounds(_original.bounds, gameObject);
		_destroyedTimePrefsKey = CPMgLocalPrefs.CreateKey("icon.destroyTime." + appTag);
		_destroyedVisibilityStatePrefsKey = CPMgLocalPrefs.CreateKey("icon.destroyState." + appTag);
		if (CPMgLocalPrefs.HasKey(_destroyedTimePrefsKey)) {
			// how is long icon was disabled/destroyed 
			var defaultValue = DateTimeOffset.Now.AddSeconds(-1d * (CPIconRemoteSettings.visibilityMinTime + 10d));
			var prevDestroyTime = CPMgLocalPrefs.GetTimeOffset(_destroyedTimePrefsKey, defaultValue);
			// Now and UtcNow on DateTimeOffset are the same instant in different offsets, so the
			// subtraction gives the real elapsed seconds.
			var timeSinceDestroyed = DateTimeOffset.UtcNow.Subtract(prevDestroyTime).TotalSeconds;

			bool savedStateIsVisible = CPMgLocalPrefs.GetBool(_destroyedVisibilityStatePrefsKey, false); // by default false
			SetVisibilityOnStartOrEnable(savedStateIsVisible, (float)timeSinceDestroyed);

			// remove the metadata, because now this copy doesn't need it.
			CPMgLocalPrefs.DeleteKey(_destroyedTimePrefsKey);
			CPMgLocalPrefs.DeleteKey(_destroyedVisibilityStatePrefsKey);
			CPMgLocalPrefs.TriggerSaveToFile(); // call it only when we have deleted something 
		}
		else {
			_isVisible = false;
			ChangeVisibilityStateAsync(true);
		}
	}


	private void LateUpdate() {
		if (_disableVisibilityCalculations) {
			return;
		}

		// ReSharper disable once PossibleNullReferenceException
		_bounds.Refresh();
		// Stays false when the icon is not fully inside the camera bounds, and turns false on the
		// first overlapping object; later overlaps are not refreshed that frame.
		var allVisible = false;
		_cameraBounds.Refresh();

		if (_cameraBounds.Contains(_bounds)) {
			allVisible = true;
			foreach (PromoObjectBounds obj in _overlappingObjects) {
				obj.Refresh();
				if (obj.Overlaps(_bounds)) {
					allVisible = false;
					break;
				}
			}
		}

		// Compared against the pending state, not the confirmed one, so the wait restarts only
		// when the measured visibility actually changes.
		if (_newVisibilityState != allVisible) {
			ChangeVisibilityStateAsync(allVisible);
		}

		// debug window bounds and overlapping objects
		if (_analyticsLog.drawIconBoundingBox || CPIconRemoteSettings.enableTestDrawBounds) {
			// ReSharper disable once PossibleNullReferenceException
			// ReSharper disable once AssignNullToNotNullAttribute
			_cameraBounds.DrawBoundingBox(_analyticsLog.cameraColor);
			if (_waitingForVisibilityStateUpdate) { // icon is changing between visibility states right now
				// ReSharper disable once PossibleNullReferenceException
				// ReSharper disable once AssignNullToNotNullAttribute
				_bounds.DrawBoundingBox(_analyticsLog.iconIsChangingStateColor);
			}
			else {
				// ReSharper disable once PossibleNullReferenceException
				// ReSharper disable once AssignNullToNotNullAttribute
				_bounds.DrawBoundingBox(_isVisible ? _analyticsLog.iconIsVisibleColor : _analyticsLog.iconIsHiddenColor);
			}
			foreach (PromoObjectBounds obj in _overlappingObjects) {
				// ReSharper disable once PossibleNullReferenceException
				// ReSharper disable once AssignNullToNotNullAttribute
				obj.DrawBoundingBox(_analyticsLog.iconOverlappingObjectsColor);
			}
		}
	}


	private void OnDisable() {
		if (_disableVisibilityAnalytics) {
			return;
		}
		// realtimeSinceStartup keeps running while timeScale is 0, so paused time still counts
		// toward the disabled gap.
		_disabledTime = Time.realtimeSinceStartup;
	}


	private void OnDestroy() {
		if (_disableVisibilityAnalytics) {
			return;
		}
		// Stores the time and visibility per app tag so the next copy of the same icon can resume
		// its state in Start.
		CPMgLocalPrefs.SetCurrentTimeOffset(_destroyedTimePrefsKey);
		CPMgLocalPrefs.SetBool(_destroyedVisibilityStatePrefsKey, _isVisible);
		CPMgLocalPrefs.TriggerSaveToFile(); // just 1 time , when it is needed
	}

	#endregion
}

}
