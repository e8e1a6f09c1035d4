/*
 * Centers this object on the main camera and, when its rendered size falls short, stretches it per
 * axis to cover the camera's view plus a 50-unit margin. For example, orthographicSize 5 and
 * aspect 2 give a target of 70 by 60, so a 35 by 60 render is scaled to 2 by 1.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
public class AdaptToScreenSize : MonoBehaviour {
    public void Refresh() {
        var cameraMain = Camera.main;
        if (cameraMain == null) {
            return;
        }

        var cameraSize = new Vector2(cameraMain.orthographicSize * cameraMain.aspect * 2.0f + 50.0f, cameraMain.orthographicSize * 2.0f + 50.0f);

        var pos = new Vector2(cameraMain.transform.position.x, cameraMain.transform.position.y);
        var trans = transform;
        trans.position = new Vector3(pos.x, pos.y, trans.position.z);
          
        var rendSize = CrossUtils.GetRendSize(gameObject, true);
        if (rendSize.x > 0.0f && rendSize.y > 0.0f) {
            if (rendSize.x < cameraSize.x || rendSize.y < cameraSize.y) {
                transform.localScale = new Vector3(cameraSize.x / rendSize.x, cameraSize.y / rendSize.y, 1.0f);
            }
        }
    }
}
}
