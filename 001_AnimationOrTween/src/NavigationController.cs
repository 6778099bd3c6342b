using UnityEngine;
using Detour;
using Detour.DetourCrowd;
using System.IO;
using Photon.MmoDemo.Common;

/// <summary>
/// Steps the Detour crowd in fixed 1/60 s ticks plus one leftover partial tick, and tracks
/// temporary obstacles by id.
/// </summary>
public sealed class NavigationController
{
	private const float navFrameRate = 60.0f; // rate to tick the navgiation ticks
	private const float fixedTime = 1.0f / navFrameRate;
	private const int maxTimeSteps = 10;

	public NavigationController()
	{
		Obstacles = new System.Collections.Generic.Dictionary<int, TempObstacle>();
	}

	public GameObject owner { get; set; }
	public dtCrowd Crowd { get; private set; }

	System.Collections.Generic.Dictionary<int, TempObstacle> Obstacles { get; set; }

	public bool  RequestMoveTarget( int agentId, dtPolyRef _ref, dtVector3 pos )
	{
		return Crowd.requestMoveTarget( agentId, _ref, pos );
	}

	public bool RequestMoveTarget( int agentId, dtVector3 targetPos )
	{
		return Detour.DetourCrowd.ExtensionMethods.RequestMoveTarget( Crowd, agentId, targetPos );
	}

	public void Update()
	{
		if( Crowd == null )
			return;

		// figure out how many ticks of navigation work to perform
		float updateTime = UnityEngine.Time.deltaTime;
		// For example a 0.05 s frame gives 3 ticks (0.05 s) plus about 0.0 s left; a 0.3 s frame
		// gives 18, then capped to 10.
		int timeSteps = (int)( updateTime * navFrameRate );
		// Computed before the cap, so time dropped by the cap is lost rather than folded into
		// extraTime.
		float extraTime = updateTime - timeSteps * fixedTime;

		// force a maximum number of ticks to process, can get long pauses otherwise
		timeSteps = Mathf.Min( timeSteps, maxTimeSteps );

		for( int i = 0; i < timeSteps; ++i )
		{
			Crowd.update( fixedTime, null, null );
		}

		if( extraTime > 0.0f )
		{
			Crowd.update( extraTime, null, null );
		}

	}

	public void Reinitialize()
	{
		Obstacles.Clear();
	}

	/// <summary>
	/// Creates the obstacle on first sight, otherwise applies only real changes of the active
	/// state.
	/// </summary>
	public void OnTempObstacleChanged( TempObstacleData tempObstacleData, bool currentlyActive )
	{
		if( Obstacles.ContainsKey( tempObstacleData.Id ) )
		{
			//update existing temp obstacle state
			TempObstacle existingObstacle = Obstacles[tempObstacleData.Id];

			bool previouslyActive = existingObstacle.Active;
			existingObstacle.Active = currentlyActive;

			//handle the change if the active state changed
			if( existingObstacle.Active != previouslyActive )
			{
				if( existingObstacle.Active )
				{
					existingObstacle.Activate();
				}
				else
				{
					existingObstacle.Deactivate();
				}
			}
		}
		else
		{
			//add new temp obstacle
			AddObstacle( new TempObstacle( tempObstacleData ) );

			// AddObstacle may already have activated it from Data.Active, so only a differing
			// requested state is applied here.
			TempObstacle newObstacle = Obstacles[tempObstacleData.Id];

			if( currentlyActive != newObstacle.Active )
			{
				if( currentlyActive )
				{
					newObstacle.Activate();
				}
				else
				{
					newObstacle.Deactivate();
				}
			}
		}
	}

	public void AddObstacle( TempObstacle obstacle )
	{
		obstacle.SetNavigationController( this );

		// Dictionary.Add throws on a duplicate id; callers go through OnTempObstacleChanged to
		// avoid that.
		Obstacles.Add( obstacle.Data.Id, obstacle );

		if( obstacle.Data.Active )
		{
			obstacle.Activate();
		}
	}

	/// <summary>
	/// Loads the nav mesh data from a data container. The recommended method of nav mesh loading.
	/// If the data container or its data is missing, the nav mesh is searched for in the Resources (as the old way did)
	/// </summary>
	/// <param name="navMeshHolder"></param>
	/// <param name="sceneName"></param>
	/// <returns></returns>
	public bool LoadNavMesh( NavMeshHolder navMeshHolder, string sceneName )
	{
        // Replaced before loading, so a failed load still leaves a fresh, uninitialised crowd.
        Crowd = new dtCrowd();

        bool useResourceLoadingMethod = true;
        if( navMeshHolder.DataContainer == null )
        {
            Debug.LogWarning( "Nav mesh holder found for scene " + sceneName + ", but it doesn't have the data container property set!" );
        }
        else if( navMeshHolder.DataContainer.navMeshData == null )
        {
            Debug.LogWarning( "Nav mesh data container hooked up in scene " + sceneName + ", but doesn't have any nav mesh data stored on it!" );
        }
        else
        {
            useResourceLoadingMethod = false;
        }

        byte[] fileBytes = useResourceLoadingMethod ? LoadNavMeshDataFromResources( sceneName ) : navMeshHolder.DataContainer.navMeshData;

        if( fileBytes == null )
		{
			return false;
		}

		using( var navDataReader = new MemoryStream( fileBytes ) )
		{
			dtNavMesh navMesh = new dtNavMesh();
			var loadNavDataStatus = navMesh.init( navDataReader, 0 );

			// A failed mesh load only logs; the crowd is still initialised with that mesh.
			if( dtStatus.dtStatusFailed( loadNavDataStatus ) )
			{
				Debug.LogWarning( "Failed loading navigation mesh data for world " + sceneName + " with status " + (uint)loadNavDataStatus );
			}

			// One agent at most, with a maximum agent radius of 0.6.
			return Crowd.init( 1, 0.6f, navMesh );
		}
	}

	/// <summary>
	/// Loads the nav mesh data from resources, searching for the first file titled [sceneName NavMesh].
	/// This was the old method of finding nav meshes. Kept for backwards compatibility only.
	/// </summary>
	/// <param name="sceneName"></param>
	/// <returns></returns>
	private byte[] LoadNavMeshDataFromResources( string sceneName )
	{
		// Resource name is the scene name followed by " NavMesh".
		var navDataBinName = sceneName + " NavMesh";

		var potentialNavData = Resources.Load( navDataBinName, typeof( TextAsset ) ) as TextAsset;

		if( potentialNavData != null )
		{
			return potentialNavData.bytes;
		}

		return null;
	}
}
