using UnityEngine;

/// <summary>
/// Marks an object that turns toward the touch; the gallery's copies drop it so their boxes stay
/// still.
/// </summary>
public class Looker : MonoBehaviour
{
}
