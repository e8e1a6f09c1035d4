using UnityEngine;

/// <summary>
/// Points an object at its packed mesh; the mesh is unpacked (or shared) when the object wakes and
/// released when it is destroyed.
/// </summary>
public class BytesLinkContainer : MonoBehaviour
{
  public TextAsset link;
  public bool mirror;

  void Awake()
  {
    MeshUnParser.Unpack(this);
  }

  void OnDestroy()
  {
    MeshUnParser.Decrement(this);
  }
}
