// Stand-in for the rest of Clipper (an outside library bundled with SVG Importer, not served by a
// registry): the tree node and integer point that Clipper.cs's PolyTree and DoublePoint use.
using System.Collections.Generic;

namespace SVGImporter.ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;
        public IntPoint(long x, long y) { X = x; Y = y; }
    }

    public class PolyNode
    {
        protected internal List<PolyNode> m_Childs = new List<PolyNode>();
    }
}
