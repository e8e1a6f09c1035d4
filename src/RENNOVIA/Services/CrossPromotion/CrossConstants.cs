using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
// Cross promotion keys
public static class CrossConstants
{
	public const string assetBundleSuffix = ".unity3d";
	public const string bundleLoaderGOName = "cp_loader";

	/// <summary>
	/// 7 days expressed in seconds: 7 × 24 × 3600 = 604800.
	/// </summary>
	public const int clearCacheDelay = 604800; // 7 days object cache deletion delay in seconds

	// dynamic loaded prefabs & banners
	public static readonly string defaultPrefabBundleName = "prefab";
	/// <summary>
	/// The "ico" and "banner" tokens are matched case-insensitively inside bundle names by
	/// StringUtils, so changing them changes how names are parsed.
	/// </summary>
	public static readonly string defaultIcoBundleName = "ico";
	public static readonly string defaultBannerBundleName = "banner";

	// for each prefab all default objects
	public static readonly Vector3 icoBaseSize = new Vector3(800f, 800f, 10f);

	// GameObject names
	public static readonly string icoTouchCtrlObjName = "TOUCH_CTRL";
	/// <summary>
	/// GameObject names and paths are looked up by exact string, so they must match the names in
	/// the prefabs.
	/// </summary>
	public static readonly string promoScalingContainerObjName = "CTRL";
	// paths
	public static readonly string icoLeftTopAnchorObjPath = "Bounds/left_top";
	public static readonly string icoRightBottomAnchorObjPath = "Bounds/right_bottom";

	// close btn
	public static readonly string closeCtrlPrefabPath = "UI/cp_banner_close_ctrl";
	// names
	public static readonly string closeCtrlObjName = "CLOSE_BTN_CTRL"; 
	/// <summary>
	/// PromoBannerCloseBtn looks up a child with this name and does nothing if it is missing.
	/// </summary>
	public static readonly string closeWidgetObjName = "btn_close_widget";
	public static readonly string closeCompObjName = "close_comp";

	// default objects names
	public static readonly string bannerOpenAppLinkName = "button_open_app_link";

	// animated ico const
	public static readonly string animIntroClipName = "intro";
	/// <summary>
	/// Clip names must match the clips on the animation components; the intro length decides when
	/// the close button animates.
	/// </summary>
	public static readonly string animBackgroundClipName = "background";

	// default properties for prefab
	public static readonly bool defaultAnimAutoIntro = true;
	public static readonly bool defaultAnimAutoBackground = true;
	public static readonly float defaultAnimMinDelay = 2f; // in seconds
	public static readonly float defaultAnimMaxDelay = 5f;

	// crossBanner
	public static readonly bool defaultAnimStartWithIntro = true;
}

}
