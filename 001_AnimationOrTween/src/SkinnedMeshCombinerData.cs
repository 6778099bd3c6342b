/// <summary>
/// Pairs a child object with a parent transform and UV rectangle.
/// </summary>
public struct SkinnedMeshCombinerData
{
    public UnityEngine.GameObject childObject;
    public UnityEngine.Transform parentNode;
    public UnityEngine.Rect uvRect;
}
