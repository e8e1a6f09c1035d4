using System;
using UnityEngine;

namespace Bini.Utils
{
  /// <summary>
  /// A rounded rectangle's look: its size, corner radius, border, shadow and gradient colours, as
  /// the brand styles set them.
  /// </summary>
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

    public RoundRect roundRect;
    public Vector2 size = new Vector2(100f, 100f);
  }
}
