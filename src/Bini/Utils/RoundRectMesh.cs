using System;
using UnityEngine;

namespace Bini.Utils
{
  /// <summary>
  /// A rounded rectangle of the given size built into the object's mesh: the corners are quarter
  /// circles of borderRadius (at most half the shorter side), the colours run from gradientColor0
  /// at the top to gradientColor1 at the bottom, and a border of borderSize in borderColor goes
  /// around it. The mesh is rebuilt when a value changes.
  /// </summary>
  [RequireComponent(typeof(MeshFilter))]
  public class RoundRectMesh : MonoBehaviour
  {
    [Serializable]
    public class RoundRect
    {
      public float borderRadius = 20f;
      public float borderSize;
      public Vector2 shadowPosition;
      public Color gradientColor0 = Color.white;
      public Color gradientColor1 = Color.white;
      public Color borderColor = Color.black;
    }

    public const int cornerSegments = 8;

    public RoundRect roundRect;
    public Vector2 size = new Vector2(100f, 100f);

    private string _built;

    private string Key()
    {
      return string.Join("|", size, roundRect.borderRadius, roundRect.borderSize, roundRect.gradientColor0, roundRect.gradientColor1, roundRect.borderColor);
    }

    private void Start()
    {
      Build();
    }

    private void LateUpdate()
    {
      if (_built != Key()) Build();
    }

    /// <summary>
    /// The outline of the fill (inset by the border), then the outline of the border, each with
    /// 4 * (cornerSegments + 1) points, and a fan from the centre.
    /// </summary>
    public void Build()
    {
      int ring = 4 * (cornerSegments + 1);
      bool border = roundRect.borderSize > 0f;
      Vector3[] vertices = new Vector3[1 + ring * (border ? 2 : 1)];
      Color[] colors = new Color[vertices.Length];
      int[] triangles = new int[ring * 3 * (border ? 3 : 1)];

      colors[0] = Color.Lerp(roundRect.gradientColor0, roundRect.gradientColor1, 0.5f);
      AddRing(vertices, colors, 1, size / 2f - Vector2.one * roundRect.borderSize, roundRect.borderRadius - roundRect.borderSize, null);
      for (int i = 0; i < ring; i++)
      {
        triangles[i * 3] = 0;
        triangles[i * 3 + 1] = 1 + (i + 1) % ring;
        triangles[i * 3 + 2] = 1 + i;
      }
      if (border)
      {
        AddRing(vertices, colors, 1 + ring, size / 2f, roundRect.borderRadius, roundRect.borderColor);
        for (int i = 0; i < ring; i++)
        {
          int inner = 1 + i, innerNext = 1 + (i + 1) % ring, outer = inner + ring, outerNext = innerNext + ring;
          int t = (ring + i * 2) * 3;
          triangles[t] = inner; triangles[t + 1] = innerNext; triangles[t + 2] = outer;
          triangles[t + 3] = innerNext; triangles[t + 4] = outerNext; triangles[t + 5] = outer;
        }
      }

      Mesh mesh = new Mesh();
      mesh.vertices = vertices;
      mesh.triangles = triangles;
      mesh.colors = colors;
      GetComponent<MeshFilter>().sharedMesh = mesh;
      _built = Key();
    }

    private void AddRing(Vector3[] vertices, Color[] colors, int start, Vector2 half, float radius, Color? color)
    {
      radius = Mathf.Clamp(radius, 0f, Mathf.Min(half.x, half.y));
      Vector2[] centres = { new Vector2(half.x - radius, half.y - radius), new Vector2(-half.x + radius, half.y - radius), new Vector2(-half.x + radius, -half.y + radius), new Vector2(half.x - radius, -half.y + radius) };
      int index = start;
      for (int corner = 0; corner < 4; corner++)
      {
        for (int s = 0; s <= cornerSegments; s++)
        {
          float angle = (corner + (float)s / cornerSegments) * Mathf.PI / 2f;
          Vector2 p = centres[corner] + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
          vertices[index] = p;
          colors[index] = color ?? Color.Lerp(roundRect.gradientColor1, roundRect.gradientColor0, half.y > 0f ? (p.y / half.y + 1f) / 2f : 0.5f);
          index++;
        }
      }
    }
  }
}
