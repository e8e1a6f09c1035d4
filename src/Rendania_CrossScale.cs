/*
 * Sets the object's local scale from three inspector values in Start, replacing the scale it had
 * in the scene.
 */
using UnityEngine;

public class Rendania_CrossScale : MonoBehaviour {

    public float localScaleX, localScaleY, localScaleZ;

    // Use this for initialization
    void Start () {
        this.gameObject.transform.localScale = new Vector3(localScaleX, localScaleY, localScaleZ);
    }
}
