/*
 * Camera and pointer helpers for 2D scenes. StageSize measures the rectangle an orthographic main
 * camera shows. The static methods turn the mouse position into world space, merge child renderer
 * bounds into one box, and find the object under the pointer with a 3D or 2D raycast. Each method
 * reads Camera.main when it is called.
 */
using UnityEngine;

public class CustomScreen
{
    private static readonly Camera _cam = Camera.main;

    # region Structure - StageSize
    public struct StageSize
    {
        public Vector2 RightTopBorder { get; private set; }
        public Vector2 LeftBottomBorder { get;private set; }
        public float Height { get; private set; }
        public float Width { get; private set; }

        /// <summary>
        /// The values stay at their defaults until this runs. Because StageSize is a struct, call
        /// this on a field or variable so the results are kept. Example: orthographicSize 5, aspect
        /// 1.6 and the camera at (0,0) give Height 10, Width 16, RightTopBorder (8,5) and
        /// LeftBottomBorder (-8,-5).
        /// </summary>
        public void CalcStageSize()
        {
            Camera cam = Camera.main;
            var camPos = cam.transform.position;
            var camScale = cam.orthographicSize;
            var camAspect = cam.aspect;

            Height = camScale * 2;
            Width = camScale * camAspect * 2;

            RightTopBorder = new Vector2(camPos.x + (camScale * camAspect), camPos.y + camScale);
            LeftBottomBorder = new Vector2(camPos.x - (camScale * camAspect), camPos.y - camScale);
        }
    }
    # endregion

    /// <summary>
    /// Convert ScreenPos to WorldPos
    /// </summary>
    /// <returns>WorldPos</returns>
    public static Vector2 GetMousePos()
    {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    /// <summary>
    /// Get Bounds from Transform(t) 
    /// </summary>
    public static Bounds GetBounds(Transform t)
    {
        Renderer[] renderers = t.GetComponentsInChildren<Renderer>();
        // With no renderers the result is a zero-size box at the transform's position. Otherwise
        // the first renderer seeds the box, and merging it again in the loop leaves the box
        // unchanged.
        Bounds bound = renderers.Length > 0 ? renderers[0].bounds : new Bounds(t.position, Vector3.zero);

        if (renderers.Length >= 1)
            foreach (Renderer r in renderers)
                bound = Add(bound, r.bounds);

        return bound;
    }


    /// <summary>
    /// Add bounds with bounds
    /// </summary>
    static Bounds Add(Bounds b1, Bounds b2)
    {
        // Taking the component-wise min and max gives the smallest axis-aligned box that holds
        // both inputs.
        Vector3 min = new Vector3(Mathf.Min(b1.min.x, b2.min.x), Mathf.Min(b1.min.y, b2.min.y), Mathf.Min(b1.min.z, b2.min.z));
        Vector3 max = new Vector3(Mathf.Max(b1.max.x, b2.max.x), Mathf.Max(b1.max.y, b2.max.y), Mathf.Max(b1.max.z, b2.max.z));
        Bounds result = new Bounds();
        result.SetMinMax(min, max);
        return result;
    }

    public static Transform GetClickObj()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Returns the transform of the collider the ray hits, or null when the ray misses every 3D
        // collider.
        if (Physics.Raycast(ray, out hit))
        {
            return hit.transform;
        }
        else
        {
            return null;
        }
    }

    public static Transform GetClickObj2D()
    {

        Vector2 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // A zero direction casts no distance, so this finds a 2D collider that overlaps the
        // pointer's world point.
        RaycastHit2D hit = Physics2D.Raycast(worldPoint, Vector2.zero);


        // 光線が当たった2Dコライダーのオブジェクトを取得

        if (hit.collider != null)
        {

            return hit.transform;

        }

        return null;
    }
}
