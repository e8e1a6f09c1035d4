/*
 * Object bounds for a promo icon that, on each Refresh that recomputes, also derives from a fixed
 * proportion how much of its XY area must stay visible and how much may be covered.
 * PromoCameraBounds.Contains and PromoObjectBounds.Overlaps read these two values.
 */
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class PromoIconBounds : PromoObjectBounds
	{
		float _minVisibleAreaProportion;
		
		float _minVisibleArea;
		
		float _maxOverlappedArea;
		
		public PromoIconBounds(Bounds bounds, GameObject gObj, float minVisibleAreaProportion) : base(bounds, gObj)
		{
			_minVisibleAreaProportion = minVisibleAreaProportion;
		}

		public PromoIconBounds(PromoIconBounds promoBounds, GameObject gObj) : base(promoBounds, gObj)
		{
			_minVisibleAreaProportion = promoBounds._minVisibleAreaProportion;
		}

		// available after Refresh() method
		public float minVisibleArea { get { return _minVisibleArea; } }
		
		// available after Refresh() method
		public float maxOverlappedArea { get { return _maxOverlappedArea; } }
		
		public override bool Refresh (bool forceRefresh = false)
		{
			if ( ! base.Refresh(forceRefresh) )
			{
				return false;
			}

			var area = _rect.width * _rect.height;
			
			_minVisibleArea = _minVisibleAreaProportion * area;
			// Example: a 2x3 rect with proportion 0.75 has area 6, so minVisibleArea is 4.5 and
			// maxOverlappedArea is 1.5. Both update only when the base Refresh returns true.
			_maxOverlappedArea = area - _minVisibleArea;
			return true;
		}
	}
}
