/*
 * On start, reads the app's current UI language and, for five languages, switches off TextMeshPro
 * auto-sizing on this object's text and sets a fixed font size. Any other language leaves the
 * component's settings as they are.
 */
using UnityEngine;
using TMPro;

public class BannerTextMeshProLangAdaptator : MonoBehaviour {
	// Use this for initialization
	void Start () {
        TextMeshPro tmPro = gameObject.GetComponent<TextMeshPro>();

        switch(GlobalSingletonBehaviour<AppState>.instance.currentLang)
        {
            case MageAppUILang.zh:
                // Auto-sizing is turned off first, because with it on TextMeshPro computes the
                // size itself and the fixed value set next would not be used.
                tmPro.enableAutoSizing = false; 
                tmPro.fontSize = 669; 
                break;
            case MageAppUILang.zhTW:
                tmPro.enableAutoSizing = false; 
                tmPro.fontSize = 576; 
                break;
            case MageAppUILang.ja:
                tmPro.enableAutoSizing = false; 
                tmPro.fontSize = 502; 
                break;
            case MageAppUILang.ko:
                tmPro.enableAutoSizing = false; 
                tmPro.fontSize = 826; 
                break;
            case MageAppUILang.hi:
                tmPro.enableAutoSizing = false; 
                tmPro.fontSize = 715; 
                break;
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
