/*
 * Draws a sprite line between two map nodes, sized and rotated to span their local positions and
 * tinted by an on or off colour.
 */
using UnityEngine;

public class MapLine : MonoBehaviour
{
    [SerializeField]
    private UISprite background = null;

    [SerializeField]
    private Color turnedOnColor = Color.white;

    [SerializeField]
    private Color turnedOffColor = Color.grey;

    private const float widthScale = 0.25f;
    private const float heightScale = 0.5f;


    public MapNode from
    {
        get;
        private set;
    }

    public MapNode to
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Stretches the sprite from the from node to the to node. The width is the distance divided by
    /// widthScale: a distance of 100 gives width 400, which the 0.25 x scale brings back to 100
    /// units. Vector3.Angle gives only 0 to 180 degrees, so the sign comes from the y direction,
    /// and a straight-down difference turns -90 degrees. The line starts off.
    /// </summary>
    public void Init(MapNode from, MapNode to)
    {
        this.from = from;
        this.to = to;
        Vector3 fromPosition = from.transform.localPosition;
        Vector3 toPosition = to.transform.localPosition;

        float distance = Vector3.Distance(toPosition, fromPosition);
        distance /= widthScale;
        background.width = Mathf.CeilToInt(distance);

        var diff = toPosition - fromPosition;
        float angle = Vector3.Angle(Vector3.right, diff.normalized);
        int forward = Vector3.Dot(diff, Vector3.up) < 0 ? -1 : 1;
        transform.localRotation = Quaternion.AngleAxis(angle * forward, Vector3.forward);
        transform.localPosition = fromPosition;
        transform.localScale = new Vector3(widthScale, heightScale, heightScale);
        UpdateState(false);
    }

    public void UpdateState(bool turnedOn)
    {
        background.color = turnedOn ? turnedOnColor : turnedOffColor;
    }
}
