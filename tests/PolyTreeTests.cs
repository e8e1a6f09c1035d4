using SVGImporter.ClipperLib;
using Xunit;

public class PolyTreeTests
{
    // Filled as the clipping engine fills it: every polygon in the tree's list, the outer ones as
    // its children and a hole under its outer polygon.
    [Fact]
    public void APolyTreeCountsEveryPolygonAndHandsOutTheFirstOuterOne()
    {
        var tree = new PolyTree();
        Assert.Null(tree.GetFirst());
        PolyNode outer = new PolyNode(), hole = new PolyNode(), other = new PolyNode();
        outer.m_Childs.Add(hole);
        tree.m_AllPolys.AddRange(new[] { outer, hole, other });
        tree.m_Childs.AddRange(new[] { outer, other });
        Assert.Equal(3, tree.Total);
        Assert.Same(outer, tree.GetFirst());
        tree.Clear();
        Assert.Equal(0, tree.Total);
        Assert.Null(tree.GetFirst());
    }
}
