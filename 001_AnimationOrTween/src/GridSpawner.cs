using UnityEngine;

/// <summary>
/// The Grid spawner spawns a prefab of your choosing within the defined bounds of the attached SafeFrame component.
/// </summary>
[RequireComponent(typeof(SafeFrame))]
public class GridSpawner : MonoBehaviour
{
    /// <summary>
    /// Cell pitch: cell size plus spacing, e.g. size 100 with spacing 10 places cells 110 apart.
    /// </summary>
    float xoffset;
    float yoffset;
    
    int indexX;
    int indexY;

    Vector3 originPos;
    /// <summary>
    /// Number of columns; rounded from the frame's size multiplier.
    /// </summary>
    int intSizeX;
    GameObject container;
    
    SafeFrame safeFrame;

    /// <summary>
    /// Reset the spawner by destroying the child container object
    /// and calculate your offsets and origin position
    /// </summary>
    public void ResetSpawner()
    {
        if (container != null)
        {
            // Destroying the container removes every item spawned so far.
            Destroy(container);
        }
        
        // Must be called before SpawnNext, which parents items under this container.
        container = new GameObject("GridSpawner Container");
        container.transform.parent = transform;
        container.transform.localPosition = Vector3.zero;

        if (safeFrame == null)
        {
            safeFrame = gameObject.GetComponent<SafeFrame>();
        }
        
        //Calculate Offsets
        xoffset = safeFrame.spacing + safeFrame.size.x;
        yoffset = safeFrame.spacing + safeFrame.size.y;

        // Calculate Origin
        originPos = safeFrame.gameObject.transform.position;

        indexY = 0;
        indexX = 0;
        intSizeX = Mathf.RoundToInt(safeFrame.sizeMultiplier.x);
    }

    /// <summary>
    /// Gets the position for the next instantiation of a prefab.
    /// </summary>
    /// <returns>Vector3 grid cell position</returns>
    private Vector3 GetNextPos()
    {
        // Wraps to the next row after intSizeX cells; rows grow downward without limit.
        if (indexX >= intSizeX)
        {
            indexX = 0;
            indexY++;
        }
        
        // Calculate position      
        float x = xoffset * indexX;
        // Negative so rows stack downward from the origin.
        float y = -yoffset * indexY;
        indexX++;
        
        return originPos + new Vector3(x, y, 0);
    }

    /// <summary>
    /// Instantiates the prefab.
    /// </summary>
    /// <param name="prefab">Prefab.</param>
    public GameObject SpawnNext(GameObject prefab)
    {
        Vector3 pos = GetNextPos();

        // Placed in world space at the cell position, then parented so ResetSpawner can clear it.
        GameObject g = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
        g.transform.parent = container.transform;
        return g;
    }
}
