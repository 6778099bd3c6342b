/*
 * Loads an asset by numeric id through AssetLoader, instantiates it and hands the instance to the
 * caller's callback. Position and rotation come from optional callbacks and default to the origin
 * and identity. On a failed load the callback receives null, so callers must handle null.
 */
using UnityEngine;
using System;

public static class PrefabSpawner {
	
    public static void SpawnById(int assetId, Action<GameObject> clientCallback)
    {
        // Spawns at the world origin with identity rotation.
        SpawnById(assetId, clientCallback, null, null);
    }

    // Only works with non-completed loads (during a load screen)
    public static void SpawnById(int assetId, Action<GameObject> clientCallback, Func<Vector3> getPositionFunction, Func<Quaternion> getRotationFunction)
    {
        // The position and rotation functions run when the load completes rather than at call
        // time, so they return the values current at that moment.
        AssetLoader.Instance.LoadAsset(assetId, delegate(int loadedAssetId, UnityEngine.Object obj)
        {
            if (obj == null)
            {
                Debug.LogError("Failed to load prefab with id " + assetId);
                // The callback still runs on failure, with null, so a waiting caller is always
                // answered.
                clientCallback(null);
            }
            else
            {
                Vector3 position = Vector3.zero;
                if (getPositionFunction != null)
                {
                    position = getPositionFunction();
                }

                Quaternion rotation = Quaternion.identity;
                if (getRotationFunction != null)
                {
                    rotation = getRotationFunction();
                }

                GameObject instance = GameObject.Instantiate(obj, position, rotation) as GameObject;
                clientCallback(instance);
            }
        }, LoadingType.Async, 0);
    }
}
