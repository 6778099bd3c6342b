/*
 * Holds obstacle data for a Detour crowd. SetNavigationController must be called before Activate,
 * which adds the data's vertices and triangles to the crowd and keeps the returned handle.
 * Deactivate removes that handle from the crowd and clears it, and logs a warning if no handle is
 * held. Active only stores a flag and neither adds nor removes anything.
 */
using Photon.MmoDemo.Common;
using UnityEngine;
using Detour;


public sealed class TempObstacle
{
    public TempObstacle(TempObstacleData data)
    {
        this.Data = data;
        Active = data.Active;
    }

    /// <summary>
    /// Gets the obstacle data.
    /// </summary>
    public TempObstacleData Data { get; private set; }

    /// <summary>
    /// Gets or sets whether the obstacle is active.
    /// </summary>
    public bool Active { get; set; }

    private NavigationController NavigationController { get; set; }

    private DetourCrowd.dtObstacle Obstacle { get; set; }

    public void SetNavigationController(NavigationController navigationController)
    {
        this.NavigationController = navigationController;
    }

    public void Activate()
    {
        this.Obstacle = this.NavigationController.Crowd.addObstacle(Data.Vertices, Data.Triangles);
    }

    public void Deactivate()
    {
        if (this.Obstacle != null)
        {
            this.NavigationController.Crowd.removeObstacle(this.Obstacle);
            this.Obstacle = null;
        }
        else
        {
            Debug.LogWarning("Tried to deactivate a temp obstacle that didn't have an obstacle ref set");
        }
    }
}
