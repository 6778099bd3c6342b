/*
 * Spawns a prefab effect at this object's position and rotation, then gives it to a separate host
 * object whose coroutine destroys both after five seconds.
 */
using UnityEngine;
using System.Collections;
 
public class CharacterEffectController : MonoBehaviour
{
	[HideInInspector]
	public int deathEffect;

    private void SpawnEffect( int effectId )
    {
		// An id of zero means no effect, so nothing is spawned.
		if( effectId == 0 )
		{
			return;
		}
		
        PrefabSpawner.SpawnById( effectId, (GameObject spawnedObject) =>
        {
			// The callback may run after this component is destroyed, and Unity's overloaded null
			// check catches that before transform is read.
			if (this == null)
			{
				return;
			}

            if( spawnedObject == null )
            {
                Debug.LogError( "Failed to spawn model for effect: " + effectId );
                return;
            }

            spawnedObject.transform.position = transform.position;
            spawnedObject.transform.rotation = transform.rotation;

            // The coroutine runs on a new host object, not on this component.
            GameObject coSpawner = new GameObject( "_particle destroyer: " + spawnedObject.name );
            coSpawner.AddComponent<CoroutineHost>().StartCoroutine( UpdateEffect( coSpawner, spawnedObject ) );
        } );
    }
	
	public void SpawnDeathEffect()
	{
		SpawnEffect( deathEffect );
	}

    IEnumerator UpdateEffect( GameObject coSpawner, GameObject effect )
    {
        yield return new WaitForSeconds( 5f );

        Destroy( effect );
        Destroy( coSpawner );
    }
}
