/*
 * Base for axis-aligned boxes used in cross promotion: an XY Rect plus a z range, kept current by
 * each subclass's Refresh. DrawBoundingBox turns the box into twelve edge segments and hands them
 * to one shared DrawPromoBounds component, found in the scene or added to the main camera on first
 * use. PromoBundleLoadEventArgs reports one asset-bundle download attempt: either the loaded
 * bundle and download speed, or an error text with a null bundle.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace RENNOVIA.Services.CrossPromotion
{
    public abstract class PromoBounds
	{
		public Rect rect { get { return _rect; } }

		public float zMin { get { return _zMin; } }

		public float zMax { get { return _zMax; } }

		/// <summary>
		/// Subclasses return true once their source is gone or inactive; drawing and the overlap
		/// tests then do nothing.
		/// </summary>
		virtual protected bool _stopProcessing { get { return false; } }
		
		protected Rect _rect;
		
		protected float _zMin;
		
		protected float _zMax;

		// call Refresh before! compares new and old vaues
		public abstract bool Refresh(bool forceRefresh = false);

		/// <summary>
		/// Static, so every bounds instance shares one drawing component; a destroyed Unity
		/// component compares equal to null, which triggers a fresh lookup.
		/// </summary>
		static DrawPromoBounds _drawLinesComp = null;
		
		public void DrawBoundingBox(Color color)
		{
			if ( _stopProcessing )
			{
				return;
			}
			
			if ( _drawLinesComp == null )
			{
				_drawLinesComp = GameObject.FindObjectOfType<DrawPromoBounds>();
				if ( _drawLinesComp == null )
				{
                    // Requires a camera tagged MainCamera when no DrawPromoBounds exists in the
                    // scene.
                    _drawLinesComp = Camera.main.gameObject.AddComponent<DrawPromoBounds>();
				}
			}
			
			if ( _drawLinesComp == null )
			{
				return;
			}

			var max = rect.max; // max and min are just aliaces for xMax, yMax, xMin and yMin
			var min = rect.min;
			var topLeft = new Vector2(rect.xMin, rect.yMax);
			var botRight = new Vector2(rect.xMax, rect.yMin);
			
			// The p1x points lie on the yMax edge and the p2x points on the yMin edge; within each
			// group the suffixes 1 to 4 go around the face: right/far, left/far, left/near,
			// right/near in z.
			var p11 = new Vector3(max.x, max.y, zMax);
			var p12 = new Vector3(topLeft.x, topLeft.y, zMax);
			var p13 = new Vector3(topLeft.x, topLeft.y, zMin);
			var p14 = new Vector3(max.x, max.y, zMin);
			var p21 = new Vector3(botRight.x, botRight.y, zMax);
			var p22 = new Vector3(min.x, min.y, zMax);
			var p23 = new Vector3(min.x, min.y, zMin);
			var p24 = new Vector3(botRight.x, botRight.y, zMin);
			
			// Indices 0 to 3 form the bottom loop and 4 to 7 the top loop, so points[i] and
			// points[i + 4] differ only in y.
			var points = new[]{ p21, p22, p23, p24, p11, p12, p13, p14 };
			
			var vertices = new List<Vector3[]>();
			// Each pass adds three edges, twelve in all. With i = 0 they are (0,1), (0,4), (0,3);
			// with i = 1 they are (2,3), (1,5), (2,1). Together the passes cover the 4 bottom
			// edges, the 4 top edges and the 4 vertical edges exactly once.
			for ( int i = 0; i < 4; i++ )
			{
				vertices.Add(new []{ points[2 * i], points[2 * i + 1] });
				vertices.Add(new []{ points[i], points[i + 4] });
				vertices.Add(new []{ points[2 * i], points[2 * i + 3 - 4 * (i % 2)] });
			}
			
			// Flattens the edges into an [edge, endpoint] array in the form passed to
			// SetParameters.
			var verticesArray = new Vector3[vertices.Count, 2];
			for ( int i = 0; i < vertices.Count; i++ )
			{
				verticesArray[i, 0] = vertices[i][0];
				verticesArray[i, 1] = vertices[i][1];
			}
			
			_drawLinesComp.SetParameters(verticesArray, color);
		}
	}

	public class PromoBundleLoadEventArgs : EventArgs
    {
        private AssetBundle _bundle;
        private string _bundleName = String.Empty;
        private string _storage = String.Empty;

        private int _attempt = -1;
        private string _downloadSpeed = String.Empty;
        private string _error = String.Empty;

        /// <summary>
        /// Success form: carries the bundle and speed, and leaves the error empty.
        /// </summary>
        public PromoBundleLoadEventArgs(string bundleName, string storage, int attempt, string downloadSpeed, AssetBundle bundle)
        {
            this._bundleName = bundleName;
            this._storage = storage;
            this._attempt = attempt;
            this._downloadSpeed = downloadSpeed;

            this._bundle = bundle;
            this._error = String.Empty;
        }

        /// <summary>
        /// Failure form: the bundle is null and the speed is empty, so callers can tell the outcome
        /// from bundle or error.
        /// </summary>
        public PromoBundleLoadEventArgs(string bundleName, string storage, int attempt, string error)
        {
            this._bundleName = bundleName;
            this._storage = storage;
            this._attempt = attempt;
            this._downloadSpeed = String.Empty;

            this._bundle = null;
            this._error = error;
        }

        public string bundleName { get { return this._bundleName; } }

        public string storage { get { return this._storage; } }

        /// <summary>
        /// Это порядковый индекс попытки скачивания AssetBundle.
        /// </summary>
        /// <value>The attempt.</value>
        public int attempt { get { return this._attempt; } }

        public string downloadSpeed { get { return this._downloadSpeed; } }

        /// <summary>
        /// Возвращает загруженный AssetBundle. В случае ошибки возвращает NULL 
        /// </summary>
        /// <value>The bundle.</value>
        public AssetBundle bundle { get { return this._bundle; } }

        public string error { get { return this._error; } }
    }
}
