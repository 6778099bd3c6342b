/*
 * Keeps a static reference to the latest harness, collects the setups that register with it, and
 * draws a COMBINE button. The button combines every registered setup and then empties the list, so
 * a later click does nothing until new setups register.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshCombinerTestHarness : MonoBehaviour
{
    private static SkinnedMeshCombinerTestHarness instance;

    private List<SkinnedMeshCombinerSetup> setupObjects;

    public static SkinnedMeshCombinerTestHarness Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // Awake runs before Start for objects loaded with the scene, so setups that check Instance
        // in Start find it set.
        instance = this;
    }

    private void Start()
    {

    }

    /// <summary>
    /// The list is created on the first registration.
    /// </summary>
    public void RegisterSetup(SkinnedMeshCombinerSetup setupObj)
    {
        if (setupObjects == null)
        {
            setupObjects = new List<SkinnedMeshCombinerSetup>();
        }

        setupObjects.Add(setupObj);
    }

    public void UnregisterSetup(SkinnedMeshCombinerSetup setupObj)
    {
        if (setupObjects == null)
        {
            return;
        }

        setupObjects.Remove(setupObj);
    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(20, 20, 200, 40), "COMBINE"))
        {
            DoCombine();
        }
    }

    private void DoCombine()
    {
        if (setupObjects == null || setupObjects.Count == 0)
        {
            return;
        }

        foreach (var setupObj in setupObjects)
        {
            setupObj.Combine();
        }

        setupObjects.Clear();
    }
}
