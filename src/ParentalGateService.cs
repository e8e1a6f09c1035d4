using System;
using UnityEngine;

/// <summary>
/// Shows the parental gate: CreateUIView puts the gate's view in front of the main camera and
/// hands it the callbacks for a passed gate, a failed one and a closed one.
/// </summary>
[Serializable]
public class ParentalGateService
{
  /// <summary>
  /// The gate's view in Resources: the sum gate, or UI/ParentalGateSwipeUIView for the swipe gate.
  /// </summary>
  public string uriUIView = "UI/ParentalGateUIView";

  public float distanceFromCamera = 5f;

  public void CreateUIView(Action<MonoBehaviour> success, Action<MonoBehaviour> reject = null, Action<MonoBehaviour> close = null)
  {
    GameObject prefab = Resources.Load<GameObject>(uriUIView);
    if (prefab == null)
    {
      Debug.LogError("ParentalGateService: no view at " + uriUIView);
      return;
    }

    GameObject view = UnityEngine.Object.Instantiate(prefab);
    Camera cam = Camera.main;
    if (cam != null)
    {
      view.transform.position = cam.transform.position + cam.transform.forward * distanceFromCamera;
    }
    view.GetComponent<BaseParentalGateController>().SetCallbacks(success, reject, close);
  }
}
