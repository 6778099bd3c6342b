// Replaces NGUI: NGUITools, helpers for building and changing the UI hierarchy (add children and widgets, activate, destroy, find parents, depths, layers).
using UnityEngine;

public static class NGUITools
{
    /// <summary>Whether the object exists and is active in the hierarchy.</summary>
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>Whether the script exists, is enabled and its object is active.</summary>
    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            SetActive(t.GetChild(i).gameObject, state);
        }
    }

    /// <summary>A copy of the prefab under the parent, at its origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (go != null)
        {
            Attach(go, parent);
        }
        return go;
    }

    static void Attach(GameObject go, GameObject parent)
    {
        if (parent == null)
        {
            return;
        }
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>A new child object holding a sprite that shows the atlas's sprite, drawn above the parent's widgets.</summary>
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        int depth = CalculateNextDepth(go);
        GameObject child = new GameObject("UISprite");
        Attach(child, go);
        UISprite sprite = child.AddComponent<UISprite>();
        sprite.depth = depth;
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    /// <summary>One more than the highest widget depth under the object (0 if none).</summary>
    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
        {
            depth = Mathf.Max(depth, w.depth);
        }
        return depth + 1;
    }

    /// <summary>Raises the object's widgets above all the other widgets of its panel.</summary>
    public static void BringForward(GameObject go)
    {
        UIWidget[] mine = go.GetComponentsInChildren<UIWidget>(true);
        if (mine.Length == 0)
        {
            return;
        }
        UIPanel panel = FindInParents<UIPanel>(go);
        GameObject scope = panel != null ? panel.gameObject : go.transform.root.gameObject;
        int min = int.MaxValue;
        foreach (UIWidget w in mine)
        {
            min = Mathf.Min(min, w.depth);
        }
        int max = int.MinValue;
        foreach (UIWidget w in scope.GetComponentsInChildren<UIWidget>(true))
        {
            if (System.Array.IndexOf(mine, w) < 0)
            {
                max = Mathf.Max(max, w.depth);
            }
        }
        if (max != int.MinValue && min <= max)
        {
            foreach (UIWidget w in mine)
            {
                w.depth += max + 1 - min;
            }
        }
    }

    /// <summary>The object moved to another parent: nothing is cached here that this would change.</summary>
    public static void MarkParentAsChanged(GameObject go)
    {
    }

    /// <summary>The camera of the UICamera that draws this layer (else any camera that does).</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera uc in UICamera.list)
        {
            Camera cam = uc.cachedCamera;
            if (cam != null && (cam.cullingMask & mask) != 0)
            {
                return cam;
            }
        }
        Camera main = Camera.main;
        return main != null && (main.cullingMask & mask) != 0 ? main : null;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>Destroys the object at the end of the frame, taking it out of its parent now.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject go = obj as GameObject;
        if (go != null)
        {
            go.transform.parent = null;
        }
        Object.Destroy(obj);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null)
        {
            Object.DestroyImmediate(obj);
        }
    }

    /// <summary>The nearest T on the object or its parents.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go != null ? FindInParents<T>(go.transform) : null;
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }
}
