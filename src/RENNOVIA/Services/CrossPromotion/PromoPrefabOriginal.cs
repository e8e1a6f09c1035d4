using System.Collections;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {

/// <summary>
/// This class is base class for the original promo prefabs (icon, banner)
/// Original prefab object root looks like : "COMP"
///                 └── actual prefab (Contains Animation, TextContainer etc)
/// Derived classes conforming prefab types:
/// - PromoIconOriginal
/// - PromoBannerOriginal
/// 
/// * Main responsibilitis:
/// - Request creation and destroying of Copies from the original prefabs
/// - Initialize and change for runtime
/// - Init animations at start
/// - Adding touch components (like button component)
/// </summary>
public class PromoPrefabOriginal : MonoBehaviour {


	#region private fields

	private GameObject _copyObj;

	protected GameObject _prefabRealRootObj;
	protected PromoAnimationBehaviour _animationController;


	private bool _isReady;

	#endregion


	#region public properties

	protected bool isActive {
		get {
			// A copy counts as active while this original still holds a reference to it;
			// ReleaseCopy drops the reference without destroying the object.
			return _copyObj != null;
		}
	}

	/// <summary>
	/// Response is true once the prefab is loaded and configured
	/// </summary>
	/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
	// ReSharper disable once ConvertToAutoProperty
	public bool isReady {
		get {
			return _isReady;
		}
	}

	#endregion


	#region public methods


	/// <summary>
	/// Release the instance of icon Copy
	/// </summary>
	public void ReleaseCopy() {
		if (_copyObj == null) {
			return;
		}
		_copyObj = null;
	}


	/// <summary>
	/// Destroy the instance of icon Copy
	/// </summary>
	public void DestroyCopy() {
		if (_copyObj == null) {
			return;
		}
		Destroy(_copyObj);
		_copyObj = null;
	}


	#endregion


	#region protected methods


	/// <summary>
	/// Requests prefab copy
	/// </summary>
	/// <returns>The prefab copy.</returns>
	protected GameObject RequestPrefabCopy() {
		if (_copyObj != null) {
			return _copyObj;
		}

		// Copies are made from the real root, which Start deactivates after configuration, so a
		// copy starts inactive unless its caller activates it.
		_copyObj = Instantiate(_prefabRealRootObj);

		// BEST PRACTICE : RESET POSITION AND SCALE AT FIRST (ONLY UI Elements component like RectTransform)
		// two types of nested object existence (in terms of assigned UI Element component like :Image , RectTransform , CanvasRenderer) : Image , RectTransform
		CrossUtils.SetParent(_copyObj.transform, null, _prefabRealRootObj.transform.position, Vector3.one);

		return _copyObj;
	}


	#endregion


	#region prefab changing behaviour, "must" be overrided by child classes



	protected virtual void ConfigureAnimationAsync() {
		_animationController.ConfigureAsync(
			CrossConstants.defaultAnimAutoIntro
			, CrossConstants.defaultAnimAutoBackground
			, CrossConstants.defaultAnimMinDelay
			, CrossConstants.defaultAnimMaxDelay
			, CrossConstants.defaultAnimStartWithIntro);
	}


	/// <summary>
	/// Changes the hierarchy. The real animated object should be on the level-2 
	/// 
	/// DefaultPromoIcon.prefab
	///	--> ROOT_COMP
	///			--> Promo Renderer	→ PromoAnimationBehaviour, Canvas, Touch
	///				--> Image  (Mesh)
	/// 
	/// 
	/// DefaultBanner.prefab
	/// --> ROOT_COMP
	///			--> Image 	→ container
	///			--> Text 		→ container		→ PromoAnimationBehaviour
	///			--> Image 	→ app image		→ PromoAnimationBehaviour
	/// </summary>
	protected virtual void ChangeHierarchy() {
		// Here we should not change hierarchy
	}


	/// <summary>
	/// Scales the prefab root 'copy' at start.
	/// Overrided in "PromoIconOriginal
	/// /</summary>
	protected virtual void ScalePrefabAtStart() {}


	/// <summary>
	/// Adds the components to touch (like button click)
	/// </summary>
	protected virtual void AddTouchComponents() {}

	#endregion


	#region mono behaviour



	/// <summary>
	/// Start this instance.
	/// 
	/// It assigns the actual root and configures it.
	/// It should be done at awake (or earlier than copy requests, obviously before start)
	/// 
	/// Make sure Configure function should be called before copy creation (anyway it not going to happen right after original prefab instantiated)
	/// </summary>
	private IEnumerator Start() {
		_isReady = false;
		// new instances are active by default
		ChangeHierarchy();

		// GetChild throws on an index out of range, so this branch runs only if a child exists; a
		// childless original fails before the log.
		Transform actualPrefabTopObjTr = transform.GetChild(0);
		if (actualPrefabTopObjTr == null) {
			Debug.LogError("(PromoPrefabOriginal) This object should have prefab as a child: " + gameObject.name + ". At " + Time.time);
			yield break;
		}

		_prefabRealRootObj = actualPrefabTopObjTr.gameObject;

		// Configure it before root object disable
		_animationController = CrossUtils.SafeAddComponent<PromoAnimationBehaviour>(_prefabRealRootObj);
		if (_animationController == null) {
			Debug.LogError("(PromoPrefabOriginal) Can not add PromoAnimationBehaviour component: " + gameObject.name + ". At " + Time.time);
			yield break;
		}
		// bundle might change animation (only do it if animation has already attached)
		ConfigureAnimationAsync();

		// wait the configuration of animations
		while (!_animationController.isReady) {
			yield return new WaitForEndOfFrame();
		}

		ScalePrefabAtStart();

		// force the animation job system to sample the first frame
		_animationController.SampleToFirstFrameAsync();

		// wait the sampling is done
		while (!_animationController.isReady) {
			yield return new WaitForEndOfFrame();
		}

		// The real root is deactivated only after sampling the first frame, so copies instantiated
		// from it start in the sampled pose.
		_prefabRealRootObj.SetActive(false);

		// Touch components are added after scaling because the collider bounds rely on the final
		// transform.
		AddTouchComponents();

		// the prefab is loaded and interaction is allowed
		_isReady = true;
	}

	#endregion
}

}
