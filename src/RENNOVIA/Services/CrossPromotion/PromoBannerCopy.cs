/*
 * Places and sizes a shown copy of a cross-promo banner in front of the main orthographic camera.
 * The copy reads size and pivot shifts from the PromoBannerOriginal it is connected to, so
 * ConnectToOriginal must come before Activate or Refresh. Refresh fits the scaling container to
 * the visible area, keeps it inside the screen horizontally and parents it under the given
 * container. It then sets the close button's depth around the banner and refreshes child adapters.
 * Start begins the child animation.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public class PromoBannerCopy : MonoBehaviour
	{
		private PromoBannerOriginal _original;
		private Transform _container;
	
	
		public void ConnectToOriginal(PromoBannerOriginal comp)
		{
			_original = comp;
		}

		public void ReleaseCopy()
		{
			_original.ReleaseCopy();
		}
		
		public void AdaptToScreenSize()
		{
			Refresh();
		}
		
		public void Activate(string uaEventType, Transform container)
		{
			_container = container;

			var openAppLink = gameObject.GetComponentInChildren<OpenAppLinkButton>(true);
			if ( openAppLink != null ) {
				openAppLink.uaEvent = uaEventType;
				openAppLink.referalsSource = MageAppReferalsSource.Cross;
			}

			Refresh();
		}
		
		public void Refresh()
		{
			Camera mainCam = Camera.main;
			if (mainCam == null) {
				return;
			}

			float closeBtnShift = -1;
			float closeBtnHeight = -1;

			float backgroundMinZ = 0;
			float backgroundMaxZ = 0;

			// realign to its original place
			Transform scalingContainer = transform.Find(CrossConstants.promoScalingContainerObjName);
			if ( scalingContainer != null ) {
				// calculate banner's local position
				Vector3 newPos = mainCam.transform.position;

				float zCoord = 0;
				if ( _container == null ) {
					// Without a container, the banner sits 15 units beyond the camera's near clip
					// plane.
					zCoord = newPos.z + mainCam.nearClipPlane + 15;
				}
				else {
					zCoord = _container.transform.position.z;
				}
								
				newPos.z = zCoord;

				// get visible space's boundaries
				Vector3 screenSize = new Vector3(2f * mainCam.orthographicSize * mainCam.aspect, 2f * mainCam.orthographicSize, 10);
	
				// special handling for configurations with wide screen AR on tablets
				if (mainCam.aspect > 1) {
					// On landscape screens, tablets use only three quarters of the height:
					// orthographic size 5 gives a height of 10, which becomes 7.5.
					if ( CrossUtils.isTablet ) {
						screenSize.y *= 0.75f;
					}
					else {
						// on phones we need to shift top banner slightly
						float dpi = SysUtilsProxy.dpi;
                        // Phones give up 0.3 × dpi pixels of height, converted to world units by
                        // screenSize.y / Screen.height.
                        screenSize.y -= 0.3f * dpi * (screenSize.y / Screen.height);
					}
				}

				// setup banner's size
				CrossUtils.SetSize(scalingContainer, _original.size, screenSize);

				// get actual dimensions, not the original ones
				Vector3 scaledSize = scalingContainer.localScale;

				// calculate pivot shifts
				Vector3 halfSize = 0.5f * Vector3.Scale(scaledSize, _original.size);
				Vector3 centerShift = Vector3.Scale(_original.centerShift, scaledSize);
				Vector3 extraShift = Vector3.Scale(_original.extraShift, scaledSize);

				// switch with pivot shifts
				Vector3 pos = newPos - (centerShift + extraShift);

				Vector3 unshiftedPos = newPos - extraShift;

				// balance banner by X axis
				float maxX = newPos.x + 0.5f * screenSize.x;
				float farX = unshiftedPos.x + halfSize.x;
				// If the right edge of the unshifted banner passes the right screen edge, the
				// banner moves left by the overshoot; otherwise the same check pushes it right
				// past the left edge. For example, a screen 10 wide centred at 0 and a half width
				// of 6 at x 0 give farX 6 against maxX 5, so pos.x moves by −1.
				if ( farX > maxX ) {
					pos.x += ( maxX - farX );
				}
				else {
					maxX = newPos.x - 0.5f * screenSize.x;
					farX = unshiftedPos.x - halfSize.x;
					if ( farX < maxX ) {
						pos.x += ( maxX - farX );
					}
				}
				
				// set banner's local position
				transform.position = pos;

				// setup to banner container
				transform.parent = _container;

				// save sizes for close btn
				closeBtnHeight = 2 * halfSize.y;
				// These values feed the close button; they stay at -1 and 0 when no scaling
				// container is found.
				closeBtnShift = unshiftedPos.y + halfSize.y;
				backgroundMinZ = unshiftedPos.z - halfSize.z;
				backgroundMaxZ = unshiftedPos.z + halfSize.z;
			}

			AdaptToScreenSize adapter = GetComponentInChildren<AdaptToScreenSize>();
			if (adapter != null) {
				adapter.Refresh();
			}
			
			PromoBannerCloseBtn widget = GetComponentInChildren<PromoBannerCloseBtn>();
			if(widget != null) {
				Vector3 pos = widget.transform.parent.position;
				pos.z = backgroundMaxZ + 1;
				widget.transform.parent.position = pos;

				pos = widget.transform.position;
				pos.z = backgroundMinZ - 1;
				widget.transform.position = pos;

				widget.Refresh(closeBtnShift, closeBtnHeight);

				var serverMarker = transform.Find("(tech)serverMarker");
				if (serverMarker != null) {
					serverMarker.position = new Vector3(-1.0f*widget.transform.position.x, widget.transform.position.y, serverMarker.position.z);
					serverMarker.gameObject.SetActive(true);
				}
			}
		}
	
		
		void Start()
		{
			var component = gameObject.GetComponentInChildren<PromoAnimationBehaviour>();
			if (component != null) {
				component.Run();
			}
		}
		
	}
}
