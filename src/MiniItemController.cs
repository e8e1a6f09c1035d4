using UnityEngine;

/// <summary>
/// An item of the mini gallery: the pack it belongs to and, on a gallery copy, the scene object it
/// was copied from.
/// </summary>
public class MiniItemController : MonoBehaviour
{
  public int packIndex;
  public GameObject source;
}
