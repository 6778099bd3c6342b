using UnityEngine;

/// <summary>
/// The UI holder is a container for UI systems.
/// </summary>
[RequireComponent(typeof(SafeFrame))]
public class UIHolder : MonoBehaviour
{
    [SerializeField] private GameObject prefab;
	[SerializeField] private bool spawnOnStart;
	
    /// <summary>
    /// The location of the spawned entity of this holder. If the child is not spawned, this is null.
    /// </summary>
    public GameObject child { get; private set; }

    public GameObject Prefab
    {
        get { return prefab; }
    }

    private void Start()
	{
		if(this.spawnOnStart)
		{
			Spawn();
		}
	}
	
	
    /// <summary>
    /// Spawns the game object stored in this class.
    /// </summary>
	public void Spawn() 
	{
        // Each call creates another instance. child then points to the newest one, and earlier
        // ones stay parented here.
        child = Instantiate(prefab) as GameObject;
        child.transform.parent = transform;
        // Setting parent keeps the world position, so the local position is reset afterwards to
        // sit on the holder.
        child.transform.localPosition = Vector3.zero;
	}

    /// <summary>
    /// Spawns on first use. If the prefab has no T, an error is logged and null is returned.
    /// </summary>
    public T InitPrefab<T>() where T : Component
    {
        if (child == null)
        {
            Spawn();
        }
        var component = child.GetComponent<T>();
        if (component == null)
        {
            Debug.LogError("UIHolder: Error getting component!");
        }
        return component;
    }
}
