/*
 * Describes the visible region of an orthographic camera as PromoBounds: the view rectangle in
 * world XY, shrunk by margins, and a z range between the near and far clip planes. Refresh
 * recomputes only when the position, orthographic size or clip planes change, or when forced.
 * SetMargins forces a refresh whenever any margin changes. Contains decides whether a
 * PromoIconBounds lies inside the depth range with enough of its area in view.
 */
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class PromoCameraBounds : PromoBounds
	{
		Camera _camera;
		Transform _transform;

		float _leftMargin; // safety area = viewport area - margins
		float _rightMargin;
		float _bottomMargin;
		float _topMargin;

		/// <summary>
		/// Depth margins move zMin forward and zMax back, shrinking the z range from both ends.
		/// </summary>
		float _zMinMargin;
		float _zMaxMargin;

		/// <summary>
		/// Values seen by the last recompute, used to detect change; the aspect ratio is not among
		/// them, so an aspect change alone takes effect only on a forced refresh.
		/// </summary>
		float _prevOrthoSize;
		Vector3 _previousPosition;
		float _prevNearClipPlane;
		float _prevFarClipPlane;

		public PromoCameraBounds(Camera camera)
		{
			_camera = camera;
			_transform = camera.transform;

			_rect = default(Rect);

			// The first refresh is forced and runs with all margins at zero.
			Refresh(true);
		}

		/// <summary>
		/// Stops once the camera is destroyed, since a destroyed Unity object compares equal to
		/// null.
		/// </summary>
		protected override bool _stopProcessing { get { return _camera == null; } }

		public override bool Refresh(bool forceRefresh = false)
		{
			if ( _stopProcessing )
			{
				return false;
			}

			var position = _transform.position;

			// Unity's Vector3 == already tolerates tiny differences, and the float fields use
			// Approximately, so jitter does not trigger a recompute.
			if ( ! forceRefresh && position == _previousPosition
			                    && Mathf.Approximately(_prevOrthoSize, _camera.orthographicSize)
			                    && Mathf.Approximately(_prevNearClipPlane, _camera.nearClipPlane)
			                    && Mathf.Approximately(_prevFarClipPlane, _camera.farClipPlane) )
			{
				return false;
			}

			_previousPosition = position;
			_prevOrthoSize = _camera.orthographicSize;
			_prevNearClipPlane = _camera.nearClipPlane;
			_prevFarClipPlane = _camera.farClipPlane;

			// Example: orthographicSize 5 and aspect 1.6 give a half size of (8, 5). With the
			// camera at x = 0, y = 0 and margins left 1, right 2, bottom 0.5, top 0.5, xMin = -7,
			// yMin = -4.5 and the size is (13, 9).
			var halfSize = new Vector2(_camera.orthographicSize * _camera.aspect, _camera.orthographicSize);
						
			this._rect.xMin = position.x + _leftMargin - halfSize.x;
			this._rect.yMin = position.y + _bottomMargin - halfSize.y;
			this._rect.size = 2f * halfSize - new Vector2(_leftMargin + _rightMargin, _topMargin + _bottomMargin);
			
			// Measured along +z from the camera: at z -10 with near 0.3, far 1000 and no margins,
			// zMin = -8.2 and zMax = 990.
			this._zMin = position.z + _zMinMargin + _camera.nearClipPlane + 1.5f;
			this._zMax = position.z - _zMaxMargin + _camera.farClipPlane;

			return true;
		}
		
		public void SetMargins(float leftMargin, float rightMargin, float bottomMargin, float topMargin, float zMinMargin = 0.0f, float zMaxMargin = 0.0f)
		{
			bool needsRefreshing = false;
			
			// Approximately ignores float noise, so repeated calls with the same margins do not
			// force a recompute.
			if ( ! Mathf.Approximately(leftMargin, _leftMargin) )
			{
				_leftMargin = leftMargin;
				needsRefreshing = true;
			}
			
			if ( ! Mathf.Approximately(rightMargin, _rightMargin) )
			{
				_rightMargin = rightMargin;
				needsRefreshing = true;
			}
			
			if ( ! Mathf.Approximately(bottomMargin, _bottomMargin) )
			{
				_bottomMargin = bottomMargin;
				needsRefreshing = true;
			}
			
			if ( ! Mathf.Approximately(topMargin, _topMargin) )
			{
				_topMargin = topMargin;
				needsRefreshing = true;
			}

			if ( ! Mathf.Approximately(zMinMargin, _zMinMargin) )
			{
				_zMinMargin = zMinMargin;
				needsRefreshing = true;
			}

			if ( ! Mathf.Approximately(zMaxMargin, _zMaxMargin) )
			{
				_zMaxMargin = zMaxMargin;
				needsRefreshing = true;
			}

			if ( needsRefreshing )
			{
				Refresh(true);
			}
		}
		
        // Contains icon's bounds inside camera possible bounds with the deviation
		public bool Contains (PromoIconBounds iconBounds)
		{
			if ( _stopProcessing )
			{
				return false;
			}

			// The icon must lie strictly inside the depth range on both ends, or it is not
			// contained.
			if ( zMax <= iconBounds.zMax || zMin >= iconBounds.zMin )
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
            // Allows a tolerance of 1 square unit. For example, a 4x4 icon with proportion 0.5
            // needs 8, so an overlap of 7.2 still passes. minVisibleArea must already be set by
            // the icon's Refresh.
            return overlapArea >= iconBounds.minVisibleArea - 1.0f;
		}
	}
}
