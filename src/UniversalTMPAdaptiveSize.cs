/*
 * Caps the auto-size maximum of every listed TextMeshPro at the smallest fontSize in the group, so
 * no text grows larger than the smallest one. The array must hold at least one object with a
 * TextMeshPro.
 */
using UnityEngine;
using TMPro;

public class UniversalTMPAdaptiveSize : MonoBehaviour
{
    public GameObject[] TMP_GameObjects_Array;
    
    void Start()
    {
        //가장 작은 fontsize를 기준으로 적용
        float theSmallestFontSize = TMP_GameObjects_Array[0].GetComponent<TextMeshPro>().fontSize;

        for (int i = 0; i < TMP_GameObjects_Array.Length; i++)
        {
            theSmallestFontSize = TMP_GameObjects_Array[i].GetComponent<TextMeshPro>().fontSize
                                  < theSmallestFontSize
                                  ? TMP_GameObjects_Array[i].GetComponent<TextMeshPro>().fontSize
                                  : theSmallestFontSize;
        }
        
        // Example: font sizes of 36, 30 and 42 give each text a fontSizeMax of 30.
        for (int i = 0; i < TMP_GameObjects_Array.Length; i++)
        {
            TMP_GameObjects_Array[i].GetComponent<TextMeshPro>().fontSizeMax = theSmallestFontSize;
        }
    }
}
