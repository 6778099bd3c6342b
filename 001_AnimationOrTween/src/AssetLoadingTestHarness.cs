/*
 * Loads, one at a time, every distinct non-zero attachment prefab id found in the left and
 * main-right slots of all hero equippables, to check that each one can be loaded. Start gathers
 * the ids. MoveToNextAsset and the load callback then drive each other: every callback, on success
 * or failure, asks for the next id asynchronously. currentAssetIndex is the shared cursor, and -1
 * means finished. OnGUI shows the current id and, once the cursor is -1, logs the failed ids and
 * removes this component.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;

public class AssetLoadingTestHarness : MonoBehaviour
{
    private List<int> assetIds;
    private List<int> failedAssetIds;
    private int currentAssetIndex;



    void Start()
    {
        // A set, so an id shared by several equippables is loaded only once. A zero slot means no
        // prefab and is skipped.
        var idsToUse = new HashSet<int>();
        //add all the equippables
        var definitions = HeroDefinitionController.Instance.Definitions;
        var equippables = from HeroDefinition hero in definitions select hero.Equippables;
        foreach (var eqDict in equippables)
        {
            foreach (var entry in eqDict)
            {
                Equippable equippable = entry.Value;
                if (equippable.AttachmentPrefab_Left != 0)
                {
                    idsToUse.Add(equippable.AttachmentPrefab_Left);
                }
                if (equippable.AttachmentPrefab_MainRight != 0)
                {
                    idsToUse.Add(equippable.AttachmentPrefab_MainRight);
                }
            }
        }
        this.assetIds = idsToUse.ToList();

        failedAssetIds = new List<int>();
        // Starts at -1 so that the first increment in MoveToNextAsset lands on index 0.
        currentAssetIndex = -1;
        MoveToNextAsset();
    }

    void MoveToNextAsset()
    {
        currentAssetIndex++;
        // Running past the end, or starting with an empty list, resets the cursor to -1, which
        // OnGUI treats as done.
        if (!assetIds.IsValidIndex(currentAssetIndex))
        {
            currentAssetIndex = -1;
            //DONE
            return;
        }
        AssetLoader.Instance.LoadAsset((int)assetIds[currentAssetIndex],
                                        AssetLoadCallbackFunc,
                                        LoadingType.Async, 0);
    }

    void AssetLoadCallbackFunc(int assetId, Object loadedObject)
    {
        if (loadedObject == null)
        {
            Debug.LogWarning("failed to load asset id " + assetId);
            failedAssetIds.Add(assetId);
            MoveToNextAsset();
            return;
        }
        Debug.Log("Loaded asset " + loadedObject.name + " of type " + loadedObject.GetType());

        MoveToNextAsset();
    }

    void OnGUI()
    {
        GUILayout.BeginVertical(GUI.skin.box);
        // EndVertical is also called on this path, so the vertical group opened above is closed
        // before the early return.
        if (currentAssetIndex == -1)
        {
            GUILayout.Label("DONE TESTING -- see log for details");
            GUILayout.EndVertical();
            foreach (var failedId in failedAssetIds)
            {
                Debug.LogError("Failed to load\tasset id " + failedId);
            }
            GameObject.Destroy(this); ;
            return;
        }

        if (assetIds != null)
        {
            GUILayout.Label("Current asset i : " + assetIds[currentAssetIndex]);
        }

        GUILayout.EndVertical();
    }
}
