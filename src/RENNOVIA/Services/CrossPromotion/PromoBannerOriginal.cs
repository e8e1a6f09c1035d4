/*
 * Holds a downloaded banner prefab and hands out placed copies of it. ScalePrefabAtStart measures
 * the prefab's bounds and stores its size and the pivot shifts that PromoBannerCopy.Refresh later
 * uses for layout. AddTouchComponents attaches the close control and the app-link button, and
 * ConfigureAnimationAsync passes the banner animation settings to the animation controller.
 * CreateBannerCopy requests a copy from the base class, connects it and picks a container: the
 * static containerTr, or else the app's UI container when the settings allow. It then activates
 * the copy.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public class PromoBannerOriginal : PromoPrefabOriginal
	{
		/// <summary>
		/// Shared by every banner; when it is null, copies fall back to the app's UI container if
		/// the settings allow, or else get a null container.
		/// </summary>
		public static Transform containerTr = null;

		private Vector3 _size;
		private Vector3 _centerShift = Vector3.zero;
		private Vector3 _extraShift = Vector3.zero;
		
		
		public Vector3 size
		{
			get { return _size; }
		}

		public Vector3 centerShift
		{
			get { return _centerShift; }
		}

		public Vector3 extraShift
		{
			get { return _extraShift; }
		}

		public string appTag;
	
	
		public void ShowCustomBanner()
		{
			CreateBannerCopy(CPAnalytics.bannerCustomEvent);
		}

		/// <summary>
		/// In-app copies additionally get PromoBannerRennoviaEvents.
		/// </summary>
		public PromoBannerCopy ShowInAppBanner()
		{
			var bannerComp = CreateBannerCopy(CPAnalytics.bannerInappEvent);
			if ( bannerComp != null ) {
				bannerComp.gameObject.AddComponent<PromoBannerRennoviaEvents>();
			}
			return bannerComp;
		}
	
		
		private PromoBannerCopy CreateBannerCopy(string uaEventType)
		{
			GameObject copyObj = RequestPrefabCopy();
		
			var copyComp = CrossUtils.SafeAddComponent<PromoBannerCopy>(copyObj);
			copyComp.ConnectToOriginal(this);

			var container = containerTr;
			if ( (container == null) && AppSettings.instance.promo.bannerSettings.useDefaultUIContainer && (GlobalSingletonBehaviour<AppState>.instance.uiContainer != null)) {
				container = GlobalSingletonBehaviour<AppState>.instance.uiContainer.transform;
			}
			copyComp.Activate(uaEventType, container);
		
			copyObj.SetActive(true);
			// Fitted again now that its parts can be found.
			copyComp.Refresh();
		
			return copyComp;
		}

		protected override void ConfigureAnimationAsync()
		{
			var animSettings = AppSettings.instance.promo.bannerSettings.animation;
			_animationController.ConfigureAsync
			(
				animSettings.autoIntro,
				animSettings.autoBackground,
				animSettings.minDelay,
				animSettings.maxDelay,
				animSettings.startWithIntro
			);
		}
	
		protected override void ScalePrefabAtStart()
		{
			GameObject promoOpenAppLinkObj = _prefabRealRootObj.FindChild(CrossConstants.bannerOpenAppLinkName);
			// Without the app-link child, the size and shifts keep their zero defaults.
			if (promoOpenAppLinkObj == null) {
				return;
			}

			Bounds box = CrossUtils.GetBoundsOfObjectGroupInWorldSpace(_prefabRealRootObj);
			var buttonBox = CrossUtils.GetBoundsOfObjectGroupInWorldSpace(promoOpenAppLinkObj);

			Vector3 preMin = box.min;
			// The bounds are cut at the bottom of the app-link button and deepened by 3 toward
			// negative z, so anything below the button is left out of the banner size.
			box.min = new Vector3(preMin.x, buttonBox.min.y, (box.min.z - 3));
			_size.z += 3;

			// shift the original pivot according to the new size
			_extraShift.x = buttonBox.center.x - box.center.x;

			// get final costume prefab bounds and calculate slide offset
			_size = box.size;
			// The offset from the prefab root's pivot to the trimmed box centre: a root at (0,0,0)
			// and a box centred at (1,2,-1.5) give (1,2,-1.5), which Refresh scales and subtracts
			// to centre the copy.
			_centerShift = box.center - _prefabRealRootObj.transform.position;
		}

		protected override void AddTouchComponents()
		{
			// try to load 'close' btn prefab
			GameObject bannerCloseCtrlObj = Resources.Load<GameObject>(CrossConstants.closeCtrlPrefabPath);
			if ( bannerCloseCtrlObj != null ) {
				// instantiate a copy
				bannerCloseCtrlObj = Object.Instantiate(bannerCloseCtrlObj);
				if ( bannerCloseCtrlObj != null ) {
					// setup parents and local coords
					CrossUtils.SetParent(bannerCloseCtrlObj.transform, _prefabRealRootObj.transform, Vector3.forward, Vector3.one);

					// place at top edge of cross-promo banner
					Vector3 newPos = bannerCloseCtrlObj.transform.position;
					// The control's depth is this object's z plus the centre's z offset, plus half
					// the box depth, plus 1. With z 0, offset -1.5 and depth 4, that gives 1.5.
					newPos.z = transform.position.z + _centerShift.z + 0.5f * _size.z + 1;
					bannerCloseCtrlObj.transform.position = newPos;

					// compensate close button render depth shift for visited link on visible but inactive Cross-Promo (which is out of view)
					GameObject bannerClosePivotObj = bannerCloseCtrlObj.FindChild(CrossConstants.closeCtrlObjName);
					if ( bannerClosePivotObj != null ) {
						newPos = bannerClosePivotObj.transform.position;
						// The pivot goes to the other face instead: the root's z plus the centre
						// offset, minus half the depth, plus 1. With the same numbers, that gives
						// -2.5.
						newPos.z = _prefabRealRootObj.transform.position.z + _centerShift.z - 0.5f * _size.z + 1;
						bannerClosePivotObj.transform.position = newPos;
					}

					// enable touch behaviour
					CloseUIViewBanner closeComp = bannerCloseCtrlObj.GetComponentInChildren<CloseUIViewBanner>();
					// When the loaded control carries no CloseUIViewBanner, one is added to the
					// named child of the banner. If that child is missing, the banner gets no
					// close behaviour but still gets the app-link button.
					if ( closeComp == null ) {
						GameObject bannerCloseCompObj = _prefabRealRootObj.FindChild(CrossConstants.closeCompObjName);
						if ( bannerCloseCompObj != null ) {
							closeComp = bannerCloseCompObj.AddComponent<CloseUIViewBanner>();
						}
						else {
							Debug.LogError($"{gameObject.name}: Can not find '{CrossConstants.closeCompObjName}' obj. Won't add close banner component. At {Time.time}");
						}
					}
					
					if ( closeComp != null ) {
						// set touch effect widget
						closeComp.widgetSettings = new ButtonWidget.ButtonWidgetSettings();
						closeComp.widgetSettings.touchEffect = AppSettings.instance.promo.bannerSettings.closeBtnTouchEffect;

						// finally enable it
						closeComp.enabled = true;
						closeComp.isHookEsc = true;
						
						// set generic close behaviour params
						closeComp.UIView = _prefabRealRootObj;
						closeComp.UIViewMode = AppSettings.instance.promo.bannerSettings.uiViewMode;
						closeComp.widgetSettings.widget = _prefabRealRootObj.FindChild(CrossConstants.closeWidgetObjName);
					}
				}
				else {
					Debug.LogError($"{gameObject.name}: Can not instantiate '{CrossConstants.closeCtrlPrefabPath}' prefab. Won't add close banner component. At {Time.time}");
				}
			}
			else {
				Debug.LogError($"{gameObject.name}: Can not load '{CrossConstants.closeCtrlPrefabPath}' prefab. Won't add close banner component. At {Time.time}");
			}

			// add 'open App Link' behaviour component
			GameObject appLinksObj = _prefabRealRootObj.FindChild(CrossConstants.bannerOpenAppLinkName);
			if ( appLinksObj == null ) {
				return;
			}

			// appKey copies appTag as it is at this moment, so a later change to appTag does not
			// reach the button.
			OpenAppLinkButton orgCompAppLinkButton = appLinksObj.AddComponent<OpenAppLinkButton>();
			if ( orgCompAppLinkButton != null ) {
				orgCompAppLinkButton.referalsSource = MageAppReferalsSource.Cross;
				orgCompAppLinkButton.widgetSettings = new ButtonWidget.ButtonWidgetSettings();
				orgCompAppLinkButton.widgetSettings.touchEffect = AppSettings.instance.promo.bannerSettings.appLinkBtnTouchEffect;
				orgCompAppLinkButton.widgetSettings.parentalGate = false;
				orgCompAppLinkButton.enabled = true;
				orgCompAppLinkButton.appKey = appTag;
				orgCompAppLinkButton.addListenerRefreshAppLink = false;
			}
		}
	}
}
