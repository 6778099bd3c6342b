/*
 * Marks a character for combining: on Start it registers with the test harness if one exists, and
 * Combine merges the listed child objects into this object's skinned mesh once.
 */
using System.Linq;
using UnityEngine;

public class SkinnedMeshCombinerSetup : MonoBehaviour
{
    [SerializeField] private GameObject[] children;

    private bool combined = false;

    private void Start()
    {
        if (SkinnedMeshCombinerTestHarness.Instance == null)
        {
            return;
        }

        SkinnedMeshCombinerTestHarness.Instance.RegisterSetup(this);
    }

    /// <summary>
    /// True when this transform is any ancestor of child, found by walking up the parent chain.
    /// </summary>
    private bool IsChild(GameObject child)
    {
        if (child.transform.parent == this.transform)
        {
            return true;
        }
        if (child.transform.parent == null)
        {
            return false;
        }
        return IsChild(child.transform.parent.gameObject);
    }

    public void Combine()
    {
        if (combined)
        {
            return;
        }

        // Keeps only non-null descendants, and each child's immediate parent is passed as its
        // node. The full rect (0,0,1,1) leaves the base UVs unchanged.
        var enumerable =
            children.Where(x => x != null && IsChild(x)).Select(
                x => new SkinnedMeshCombinerData() { childObject = x, parentNode = x.transform.parent });

        SkinnedMeshCombiner.CombineChildren(this.gameObject, new Rect(0, 0, 1, 1), enumerable);

        combined = true;
    }
}
