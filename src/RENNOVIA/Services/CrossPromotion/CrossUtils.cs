/*
 * Unity helpers for cross-promo layout. Bounds and size lookups catch every exception and return
 * empty Bounds or a zero vector, logging only in debug builds, so callers get a value even for
 * missing or destroyed renderers. SetSize fits a base size into a target size and passes the
 * result to SetScale as a world scale, which SetScale converts into a local scale; the remaining
 * setters reparent or move transforms and skip a null transform.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
// Various Unity methods
public static class CrossUtils
{
	public static bool isTablet
	{
		get
		{
			return SysUtilsProxy.screenSize >= 6.8f;
		}
	}

	public static Bounds GetRendBounds(Renderer rend)
	{
		try
		{
			return rend.bounds;
		}
		catch (System.Exception e)
		{
			if (Debug.isDebugBuild)
				Debug.LogWarning("GetRendBounds() failed! " + e + " At " + Time.time);

			return new Bounds();
		}
	}

	public static Bounds GetRendBounds(GameObject obj)
	{
		try
		{
			// An object without a Renderer passes null, and the inner overload turns that into
			// empty Bounds.
			return GetRendBounds(obj.GetComponent<Renderer>());
		}
		catch (System.Exception e)
		{
			if (Debug.isDebugBuild)
				Debug.LogWarning("GetObjRend() failed! " + e + " At " + Time.time);

			return new Bounds();
		}
	}

	public static Vector3 GetRendSize(GameObject obj, bool takeScaleAway = false)
	{
		try
		{
			Vector3 targetSize = GetRendBounds(obj).size;

			// Dividing by localScale gives the size as if the object had unit local scale: a width
			// of 4 with localScale.x 2 gives 2. A zero scale component yields infinity or NaN
			// rather than an exception.
			if (takeScaleAway == true)
			{
				Vector3 scale = obj.transform.localScale;

				targetSize.x = targetSize.x / scale.x;
				targetSize.y = targetSize.y / scale.y;
				targetSize.z = targetSize.z / scale.z;
			}

			return targetSize;
		}
		catch (System.Exception e)
		{
			if (Debug.isDebugBuild)
				Debug.LogWarning("GetRendSize() failed! " + e + " At " + Time.time);

			return Vector3.zero;
		}
	}

	public static Bounds GetBoundsOfObjectGroupInWorldSpace(GameObject obj)
	{
		try
		{
			Renderer[] rends = obj.GetComponentsInChildren<Renderer>();
			Renderer wrap = null;
			Bounds returnBounds = new Bounds();

			// enclose from renderers
			foreach (Renderer rend in rends)
			{
				// Renderers with zero width or height are skipped. The first usable one seeds the
				// bounds so the default box at the origin is never encapsulated; with none usable,
				// empty Bounds come back.
				if (Mathf.Approximately(rend.bounds.size.x, 0f) || Mathf.Approximately(rend.bounds.size.y, 0f))
				{
					continue;
				}

				if (wrap == null)
				{
					wrap = rend;
					returnBounds = wrap.bounds;
				}
				else
				{
					returnBounds.Encapsulate(rend.bounds);
				}
			}

			return returnBounds;
		}
		catch (System.Exception e)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogError("GetBoundsOfObjectGroupInWorldSpace() failed! " + e + " At " + Time.time);
			}

			return new Bounds();
		}
	}

    // AddComponent that checks comp existing & does not add it
    public static T SafeAddComponent<T> (GameObject gObj) where T : MonoBehaviour
    {
        // A null object gives null, and an existing component is returned instead of adding a
        // second one.
        if (gObj == null)
        {
            return null;
        }
        
        T comp = gObj.GetComponent<T>();
        if (comp == null)
        {
            comp = gObj.AddComponent<T>();
        }
        
        return comp;
    }

    #region PoolUtils methods
    // setup various transforms
	public static void SetSize(Transform objTr, Vector3 baseSize, Vector3 targetSize)
	{
		if (objTr == null) return;
		
		float scale;

		// if width/W > 2.1 reduce bang
		if (Camera.main.aspect > 2.1)
		{
			scale = Mathf.Min(targetSize.x / baseSize.x * 0.8f, targetSize.y / baseSize.y * 0.8f);
		}
		else
		{
			scale = Mathf.Min(targetSize.x / baseSize.x, targetSize.y / baseSize.y);
		}
		
		SetScale(objTr, new Vector3(scale, scale, targetSize.z / baseSize.z), false);
	}

	public static void SetScale(Transform objTr, Vector3 targetScale, bool scaleIsLocal = true)
	{
		if (objTr == null) return;
		
		Vector3 scaleToApply;
		
		if (scaleIsLocal == false)
		{
			// The target is divided by lossyScale and the ratio applied to localScale, so the
			// world scale lands on the target. With local 2, lossy 4 and target 1, the ratio is
			// 0.25 and local becomes 0.5.
			Vector3 mutator = new Vector3(targetScale.x/objTr.lossyScale.x, targetScale.y/objTr.lossyScale.y, targetScale.z/objTr.lossyScale.z);
			
			scaleToApply = Vector3.Scale(objTr.localScale, mutator);
		}
		else
		{
			scaleToApply = targetScale;
		}
		
		// hack for some objects to scale up only width/heigth, don't scale depth
		if (scaleToApply.z > 1f)
		{
			scaleToApply.z = 1f;
		}
		
		objTr.localScale = scaleToApply;
	}

	public static void SetPosition(Transform objTr, Vector3 targetPosition, bool positionIsLocal = false)
	{
		if (objTr == null) return;
		
		if (positionIsLocal == true)
		{
			objTr.localPosition = targetPosition;
		}
		else
		{
			objTr.position = targetPosition;
		}
	}

	public static void SetParent(Transform objTr, Transform parentTr, Vector3 localPosition, Vector3 localScale)
	{
		if (objTr == null) return;

		// Assigning parent keeps the world pose, so the local position, scale and rotation are
		// then overwritten explicitly.
		objTr.parent = parentTr;
		objTr.localPosition = localPosition;
		objTr.localScale = localScale;
		objTr.localRotation = Quaternion.identity;
	}
	
	public static void SetParent(Transform objTr, Transform parentTr, bool resetToParent = false)
	{
		if (objTr == null) return;

		if (resetToParent == true)
		{
			// With the reset, the object sits at the parent's origin with unit scale and no
			// rotation; without it, the object keeps its world pose.
			SetParent(objTr, parentTr, Vector3.zero, Vector3.one);
		}
		else
		{
			objTr.parent = parentTr;
		}
	}
	#endregion
}

}
