/*
 * Places an object at a position picked for the current screen shape. Awake sorts the main
 * camera's aspect into one of the Aspect buckets and, if dictionaryPos has an entry for it, copies
 * that vector into localPosition. With no entry, the object stays where it is.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

public class PositionSetup : BaseBehavior {

    public enum Aspect
    {
        Aspect5by4 = 0,
        Aspect4by3 = 1,
        Aspect3by2 = 2,
        Aspect16by10 = 3,
        Aspect16by9 = 4,
        AspectOthers = 5,
    }

    // Player, Stage1_Object, Enemy etc. 
    public Dictionary<Aspect, Vector3> dictionaryPos = new Dictionary<Aspect, Vector3>();


    /// <summary>
    /// A null camera falls back to the screen's width over height. Landscape ratios are bucketed
    /// from the widest down: 1920x1080 gives 1.78 (Aspect16by9) and 1024x768 gives 1.33
    /// (Aspect4by3). Ratios of 1 or less use reciprocal cutoffs, so 1080x1920 gives 0.5625 (also
    /// Aspect16by9) and a square screen falls in Aspect5by4. Landscape ratios below 1.2 and
    /// portrait ratios below 0.545 give AspectOthers.
    /// </summary>
    private Aspect GetAspectRatio(Camera camera = null)
    {
        float aspectRatio;

        if (camera == null)
        {
            aspectRatio = (float)Screen.width / Screen.height;
        }
        else
        {
            aspectRatio = camera.aspect;
        }

        if (aspectRatio > 1)
        {
            if (aspectRatio >= 1.7f)
            {
                return Aspect.Aspect16by9;
            }
            if (aspectRatio >= 1.59f)
            {
                return Aspect.Aspect16by10;
            }
            if (aspectRatio >= 1.49f)
            {
                return Aspect.Aspect3by2;
            }
            if (aspectRatio >= 1.28f)
            {
                return Aspect.Aspect4by3;
            }
            if (aspectRatio >= 1.2f)
            {
                return Aspect.Aspect5by4;
            }
         }
        else
        {
            if (aspectRatio >= 0.79f)
            {
                return Aspect.Aspect5by4;
            }
            if (aspectRatio >= 0.74f)
            {
                return Aspect.Aspect4by3;
            }
            if (aspectRatio >= 0.65f)
            {
                return Aspect.Aspect3by2;
            }
            if (aspectRatio >= 0.61f)
            {
                return Aspect.Aspect16by10;
            }
            if (aspectRatio >= 0.545f)
            {
                return Aspect.Aspect16by9;
            }
        }

         return Aspect.AspectOthers;
    }

    protected override void Awake()
    {
        var aspectValue = GetAspectRatio(Camera.main);

        if (dictionaryPos.ContainsKey(aspectValue) == false)
            return;

        var aspectPosition = dictionaryPos[aspectValue];        
        gameObject.transform.localPosition = new Vector3(aspectPosition.x, aspectPosition.y, aspectPosition.z);
    }

    void Start () {
		
	}
	
	void Update () {
		
	}
}
