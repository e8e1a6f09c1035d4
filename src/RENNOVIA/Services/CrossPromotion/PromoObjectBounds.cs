/*
 * Box bounds of a scene object for cross promotion, either static (fixed from a Bounds) or
 * tracking a GameObject's transform. Tracking bounds record the object's initial size, its center
 * offset from the pivot and its lossy scale. Refresh then rescales and moves that box whenever the
 * position or scale changes. Overlaps decides whether this object covers too much of a promo icon.
 * A protected copy constructor lets a subclass reuse already computed geometry for another
 * GameObject.
 */
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public class PromoObjectBounds : PromoBounds
	{
		/// <summary>
		/// Static bounds never recompute and never stop processing.
		/// </summary>
		bool _isStatic = false;

		/// <summary>
		/// Base size, center shift and lossy scale are captured once; Refresh scales later
		/// transforms relative to them.
		/// </summary>
		Vector3 _baseSize;

		GameObject _gObj;
		
		Transform _transform;

		Vector3 _baseCenterShift;

		Vector3 _baseLossyScale;
		
		Vector3 _previousScale;
		Vector3 _previousPosition;

		/// <summary>
		/// Copies the geometry instead of measuring gObj; later refreshes place the copied box
		/// using gObj's own position and scale.
		/// </summary>
		protected PromoObjectBounds(PromoObjectBounds promoBounds, GameObject gObj) 
		{
			// A null object leaves the instance non-static with no object, so _stopProcessing is
			// true and every test returns false.
			if ( gObj == null )
			{
				return;
			}

			// Start values
			_rect = promoBounds._rect;
			_zMin = promoBounds._zMin;
			_zMax = promoBounds._zMax;
			
			// Can't use "InitStatic" method as it needs _gObj and _transform to be valid
			_isStatic = promoBounds._isStatic;
			_baseSize = promoBounds._baseSize;

			// Can't use "InitNonStatic" method as it needs brand new "bounds" and also calls "Refresh" method
			_gObj = gObj;
			_transform = gObj.transform;

			_baseCenterShift = promoBounds._baseCenterShift;

			_baseLossyScale = promoBounds._baseLossyScale;
		}

		public PromoObjectBounds(Bounds bounds, GameObject gObj)
		{
			if ( gObj == null )
			{
				return;
			}

            InitNonStatic(gObj, bounds);
		}

        public PromoObjectBounds(GameObject gObj, bool isStatic, bool includeChildren = false)
		{
			if ( gObj == null )
			{
				return;
			}

            // includeChildren selects the combined bounds of the object group instead of the
            // object's own renderer bounds.
            var fullBounds = includeChildren ? CrossUtils.GetBoundsOfObjectGroupInWorldSpace(gObj) : CrossUtils.GetRendBounds(gObj);
			if ( isStatic )
			{
                InitStatic(fullBounds);
			}
			else
			{
				InitNonStatic(gObj, fullBounds);
			}
		}
		
		/// <summary>
		/// Always static; no GameObject is tracked.
		/// </summary>
		public PromoObjectBounds(Bounds bounds)
		{
			InitStatic(bounds);
		}

		/// <summary>
		/// Tracking bounds stop when the object is destroyed or inactive in the hierarchy.
		/// </summary>
		protected override bool _stopProcessing { get{ return ! _isStatic && (_gObj == null || ! _gObj.activeInHierarchy); } }

		public override bool Refresh(bool forceRefresh = false)
		{
			if ( _isStatic || _stopProcessing )
			{
				return false;
			}
			
			var position = _transform.position;
			var lossyScale = _transform.lossyScale;
			
			if ( ! forceRefresh && position == _previousPosition && lossyScale == _previousScale )
			{
				return false;
			}
			
			_previousPosition = position;
			_previousScale = lossyScale;
			
			// Every base lossy scale component must be non-zero. Example: base size (2,2,2), base
			// scale (1,1,1) and shift (0,1,0), now at scale 2 and position (5,0,0), give x 3..7, y
			// 0..4, z -2..2. Rotation is not read, so turning the object does not move the box.
			var scaleRatio = new Vector3(lossyScale.x / _baseLossyScale.x, lossyScale.y / _baseLossyScale.y, lossyScale.z / _baseLossyScale.z);
			var scaledSizeHalf = 0.5f * Vector3.Scale(_baseSize, scaleRatio);
			var scaledCenterShift = Vector3.Scale(_baseCenterShift, scaleRatio);
			
			var minCorner = position + scaledCenterShift - scaledSizeHalf;
			
			_rect.xMin = minCorner.x;
			_rect.yMin = minCorner.y;
			_rect.size = 2.0f * scaledSizeHalf;
			_zMin = minCorner.z;
			_zMax = position.z + scaledCenterShift.z + scaledSizeHalf.z;
			
			return true;
		}
		
		public bool Overlaps (PromoIconBounds iconBounds)
		{
			if ( _stopProcessing )
			{
				return false;
			}

			// An object whose zMin lies beyond the icon's zMax is ignored.
			if ( zMin > iconBounds.zMax )
			{
				return false;
			}
			
			if ( ! rect.Overlaps(iconBounds.rect) )
			{
				return false;
			}

			var overlapXMax = Mathf.Min(rect.xMax, iconBounds.rect.xMax);
			var overlapXMin = Mathf.Max(rect.xMin, iconBounds.rect.xMin);
			var overlapYMax = Mathf.Min(rect.yMax, iconBounds.rect.yMax);
			var overlapYMin = Mathf.Max(rect.yMin, iconBounds.rect.yMin);
			
			var overlapArea = Mathf.Max(0.0f, overlapXMax - overlapXMin) * Mathf.Max(0.0f, overlapYMax - overlapYMin);
            // True when the covered area reaches the share of the icon that is allowed to be
            // hidden, which means too much of the icon is covered.
            return overlapArea >= iconBounds.maxOverlappedArea;
		}

		void InitStatic(Bounds bounds)
		{
			_isStatic = true;

			_rect = default(Rect);
			
			_rect.xMin = bounds.min.x;
			_rect.yMin = bounds.min.y;
			_rect.size = bounds.size;
			
			_zMin = bounds.min.z;
			_zMax = bounds.max.z;
		}

		void InitNonStatic(GameObject gObj, Bounds bounds)
		{
			_isStatic = false;

			_gObj = gObj;
			_transform = gObj.transform;

			_rect = default(Rect);
			
			_baseSize = bounds.size;
			// The offset is captured in world space at this moment and is only scaled later, never
			// rotated.
			_baseCenterShift = bounds.center - _transform.position;
			_baseLossyScale = _transform.lossyScale;
			
			// The forced refresh fills the rect; being virtual, any subclass override runs as
			// well.
			Refresh(true);
		}
	}
}
