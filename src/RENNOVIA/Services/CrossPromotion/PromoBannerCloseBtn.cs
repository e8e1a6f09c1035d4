/*
 * Sizes and places the close button of a cross-promo banner and times its animation. Refresh takes
 * a physical button size from GetBtnSizeInInches, converts it to world units through the
 * orthographic main camera, scales the button to it (capped against the prefab height in
 * portrait), then shifts it to the top-left corner of the view in landscape or onto the prefab's
 * top edge in portrait. Start waits for a PromoAnimationBehaviour above the parent and plays the
 * button animation so it overlaps the end of the banner intro.
 */
using UnityEngine;
using System.Collections;

namespace RENNOVIA.Services.CrossPromotion
{
public class PromoBannerCloseBtn : MonoBehaviour
{
	private float GetBtnSizeInInches()
	{
		float smallerScreenSize = Mathf.Min(Screen.width, Screen.height) / SysUtilsProxy.dpi;
		float closeBtnSize = 0f;
		
		// Tablets start at 1.7 and add 0.11 per unit of smaller side beyond 5, capped at 2.0: a
		// smaller side of 7 gives 1.92.
		if (CrossUtils.isTablet)
		{
			float minSuitableScreenSize = 5.0f;
			float tabletSuitableCloseBtnSize = 1.7f;
			
			if (smallerScreenSize <= minSuitableScreenSize)
			{
				closeBtnSize = tabletSuitableCloseBtnSize;
			}
			else
			{
				closeBtnSize = Mathf.Clamp(tabletSuitableCloseBtnSize + (smallerScreenSize - minSuitableScreenSize) * 0.11f,
				                           tabletSuitableCloseBtnSize,
				                           2.0f);
			}
		}
		else
		{
			// Aspect is taken as at least 1 so portrait and landscape give the same value.
			float aspect = (Camera.main.aspect >= 1f) ? Camera.main.aspect : 1f / Camera.main.aspect;

			float largerScreenSize = Mathf.Max(Screen.width, Screen.height) / SysUtilsProxy.dpi;
			
			// Phones scale with screen area over aspect, rounded up to a tenth: sides 2.5 and 5 at
			// aspect 2 give 1.035, then 1.1. The final division by 2.54 yields 0.433.
			closeBtnSize = 0.1656f * (smallerScreenSize * largerScreenSize / aspect);
			closeBtnSize = Mathf.Ceil(closeBtnSize * 10f) / 10f;
		}
		
		return closeBtnSize / 2.54f;
	}
	
	public void Refresh(float prefabBoundsMaxY, float prefabHeight)
	{
		// get parent cam
		Camera mainCam = Camera.main;
		
		if (mainCam == null) return;
		
		// get close widget
		GameObject closeWidgetGObj = gameObject.FindChild(CrossConstants.closeWidgetObjName);
		
		if (closeWidgetGObj == null) return;
		
		// save position
		var initialPos = transform.localPosition;
		
		// reset to defaults
		transform.position = 10000f * Vector3.up; // to make it invisible but operating
		
		// Half-extents of the orthographic view in world units.
		Vector2 cameraRectSize = new Vector2(mainCam.orthographicSize * mainCam.aspect, mainCam.orthographicSize);
		
		// World height over pixel height gives units per pixel; times DPI gives units per inch.
		// Ortho size 5, height 1000 and DPI 400 give 4.
		float unitsPerInch = 2f * cameraRectSize.y / Screen.height;
		unitsPerInch *= SysUtilsProxy.dpi;
		
		bool landscape = (mainCam.aspect >= 1f);
		
		float scale = 1f;
		
		// The size is measured with local scale divided out, so the new scale is computed from
		// unit size.
		Vector3 closeBtnRendSize = CrossUtils.GetRendSize(closeWidgetGObj, true);

		float closeBtnWorldSize = unitsPerInch * GetBtnSizeInInches();
		// Taking the smaller ratio fits the larger side of the button into the target square.
		scale = Mathf.Min(closeBtnWorldSize/closeBtnRendSize.x, closeBtnWorldSize/closeBtnRendSize.y);
		
		float newCloseBtnHeight = scale * closeBtnRendSize.y;
		
		// In portrait the button's height may be at most 21% (tablet) or 25% (phone) of the
		// prefab's: a 3-unit button on a 10-unit prefab is 0.3, so the height is capped at 2.5.
		float scaledPrefabHeight = newCloseBtnHeight / prefabHeight;
		
		if (landscape == false)
		{
			float maxScaledPrefabHeight = CrossUtils.isTablet ? 0.21f : 0.25f;

			if (scaledPrefabHeight > maxScaledPrefabHeight)
			{
				float maxCloseBtnHeight = prefabHeight * maxScaledPrefabHeight;
				
				scale = Mathf.Min(maxCloseBtnHeight / closeBtnRendSize.x, maxCloseBtnHeight / closeBtnRendSize.y);
			}
		}

		transform.localScale = new Vector3(scale, scale, 1f);
		
		// Bounds are read after the new scale is set, so the shift below uses the scaled size
		// wherever the button currently is.
		Bounds closeBtnRendBounds = CrossUtils.GetRendBounds(closeWidgetGObj);
		
		// Top-left corner of the camera view at the camera's x and y.
		Vector3 targetPos = mainCam.transform.position + new Vector3((-1f) * cameraRectSize.x,
		                                                             cameraRectSize.y,
		                                                             0f);
		
		Vector3 shiftPos = Vector3.zero;

		if (landscape)
		{
			if (mainCam.aspect >= 2.1f)
			{
				// move away from iPhoneX bang on beautiful banners
				
				targetPos.x += unitsPerInch * 0.24f;
			}
			
			// Landscape puts the button's left-top corner on the view's corner, moved right by
			// 0.24 inch when aspect is 2.1 or more.
			shiftPos = targetPos - new Vector3(closeBtnRendBounds.min.x,
			                                   closeBtnRendBounds.max.y);
		}
		else
		{
			// Portrait keeps the left edge on the view's edge and sets the button's bottom on the
			// prefab's top.
			targetPos.y = prefabBoundsMaxY;
			
			shiftPos = targetPos - new Vector3(closeBtnRendBounds.min.x,
			                                   closeBtnRendBounds.min.y);
		}
		
		// Z is not shifted; the saved local Z is restored after the move.
		shiftPos.z = 0f;

		// hack: scale to zero & move
		{
			// The first child's width and height are set to zero after bounds were measured; this
			// needs at least one child, as GetChild(0) throws otherwise.
			Transform cTr = transform.GetChild(0);
			cTr.localScale = new Vector3(0f, 0f, 1f);

			transform.position += shiftPos;
			// set saved Z position
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, initialPos.z);
		}
	}
	
	private IEnumerator Start()
	{
		Animation btnAnimation = gameObject.GetComponentInChildren<Animation>();
		
		if (btnAnimation == null || transform.parent == null)
		{
			yield break;
		}
		
		PromoAnimationBehaviour mainAnimComp = transform.parent.GetComponentInParent<PromoAnimationBehaviour>();
		// Polls at the end of each frame until a PromoAnimationBehaviour shows up above the
		// parent.
		while (mainAnimComp == null)
		{
			yield return new WaitForEndOfFrame();
			if (transform.parent != null)
			{
				mainAnimComp = transform.parent.GetComponentInParent<PromoAnimationBehaviour>();
			}
		}

		// The delay is the intro clip's length minus half the button clip: a 2 s intro and a 1 s
		// button clip give 1.5 s, so the button clip's midpoint falls at the intro's end. The main
		// animation needs a clip named intro.
		yield return new WaitForSeconds(mainAnimComp.mainAnimation[CrossConstants.animIntroClipName].length - 0.5f * btnAnimation.clip.length);
		
		// start close btn anim
		btnAnimation.Play();
	}
}

}
