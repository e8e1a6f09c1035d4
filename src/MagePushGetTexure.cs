/*
 * Copies the downloaded push banner texture onto this object's shared material at Start.
 */
using UnityEngine;
using ZalteRex.Services.Push;

public class MagePushGetTexure : MonoBehaviour
{
	void Start ()
	{
		Renderer renderer = gameObject.GetComponent<Renderer>();
		if (renderer != null)
		{
			renderer.sharedMaterial.mainTexture = PushNotificationState.banner;
		}
	}
}
