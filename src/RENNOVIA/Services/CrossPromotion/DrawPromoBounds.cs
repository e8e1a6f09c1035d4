/*
 * Draws queued coloured line segments over a camera's rendered image. SetParameters queues
 * outlines, Update drops everything queued so far each frame, and OnPostRender draws what was
 * queued since then, so callers must resubmit outlines every frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RENNOVIA.Services.CrossPromotion
{
	public class DrawPromoBounds : MonoBehaviour
	{
		private Material _lineMaterial;

		private List<Color> _colors = new List<Color>();
		private List<Vector3[,]> _outlines = new List<Vector3[,]>();

		public void SetParameters(Vector3[,] newOutlines, Color newcolor)
		{
			if ( newOutlines == null ) {
				return;
			}
			if ( _outlines == null ) {
				return;
			}

			if ( newOutlines.GetLength(0) > 0 ) {
				_outlines.Add(newOutlines);
				_colors.Add(newcolor);
			}
		}
		
		void Start()
		{
			_lineMaterial = Resources.Load<Material>("UI/CPShaders/cp_preload_M_P_Add");
		}
		
		void Update()
		{
			_outlines = new List<Vector3[,]>();
			_colors = new List<Color>();
		}
		
		void OnPostRender()
		{
			if ( _outlines == null ) {
				return;
			}
			
			_lineMaterial.SetPass(0);
			GL.Begin(GL.LINES);
			
			for ( int f = 0; f < _outlines.Count; f++ ) {
				GL.Color(_colors[f]);
				// Row v is one segment from column 0 to column 1, so a 4-row outline gives 4
				// separate lines.
				for ( int v = 0; v < _outlines[f].GetLength(0); v++ ) {
					GL.Vertex(_outlines[f][v, 0]);
					GL.Vertex(_outlines[f][v, 1]);
				}
			}
			GL.End();
		}
	}
}
