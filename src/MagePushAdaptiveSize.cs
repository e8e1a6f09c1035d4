/*
 * Sets the attached camera's orthographic size once in Awake by dividing the portrait or landscape
 * base size by the camera's aspect ratio.
 */
using UnityEngine;
using RESTClient;
using ZalteRex.Services.Push;

[RequireComponent(typeof (Camera))]
[DisallowMultipleComponent]
public class MagePushAdaptiveSize : MonoBehaviour
{
	public float baseCamSizePortrait = 900f;
	public float baseCamSizeLandscape = 550f;

	void Awake ()
	{
		Camera cam = GetComponent<Camera>();
		cam.orthographicSize = (cam.aspect < 1.0) ? 1.0f * baseCamSizePortrait / cam.aspect * 0.75f : 1.0f * baseCamSizeLandscape / cam.aspect * 4f / 3f;
		// Any aspect above 1.89 overrides the computed size with a fixed 480.
		if (cam.aspect > 1.89f) cam.orthographicSize = 160.0f * 3f;
	}
}
