using UnityEngine;

/// <summary>
/// Turns its object toward the touch, at most maxAngle degrees either way, and back when there is
/// none.
/// </summary>
public class Looker : MonoBehaviour
{
  public float maxAngle = 15f;
  public float speed = 90f;

  private void Update()
  {
    float target = 0f;
    Camera cam = Camera.main;
    if (cam != null && Input.touchCount > 0)
    {
      Vector3 touch = cam.ScreenToWorldPoint(Input.mousePosition);
      Vector3 toTouch = touch - transform.position;
      target = Mathf.Clamp(Mathf.Atan2(toTouch.y, Mathf.Abs(toTouch.x)) * Mathf.Rad2Deg * Mathf.Sign(toTouch.x), -maxAngle, maxAngle);
    }
    float current = Mathf.DeltaAngle(0f, transform.localEulerAngles.z);
    transform.localEulerAngles = new Vector3(0f, 0f, Mathf.MoveTowards(current, target, speed * Time.deltaTime));
  }
}
