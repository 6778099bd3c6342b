/*
 * Switches which level parent under this object is visible while editing. It deactivates every
 * child subtree, then activates the chosen parent plus any extra layers listed on its
 * SceneWorldInfo, and remembers that parent as currentWorldParent. Static helpers find the manager
 * in the scene and read the current level's name, goals and placeables for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneWorldManager : MonoBehaviour
{
	public List<GameObject> parentObjects;
	public GameObject currentWorldParent;

	private void Awake()
  {
	  //this thing should not live in the game!!!
	  if (!Application.isEditor)
	  {
      Debug.LogError("The SceneLevelManager should be marked as EditorOnly");
	  }
	}
	
	public void RefreshLevelParent()
  {
	  // Cleared first, so the current parent is not skipped as already shown.
	  GameObject current = this.currentWorldParent;
	  this.currentWorldParent = null;
	  this.SetNewCurrentLevelParent( current );
	}
	
	public void SetNewCurrentLevelParent(GameObject newParent)
  {
    if (!Application.isEditor || Application.isPlaying)
    {
      throw new InvalidOperationException("Don't call SetNewCurrentLevelParent from the game");
    }

	  // Reselecting the current parent does nothing, but passing null still hides every layer and
	  // clears the current parent.
	  if (newParent == this.currentWorldParent && newParent != null)
	  {
		  return;
	  }
	  
	  //hide everything but the target level
	  this.HideAllLayers();
	  if (newParent != null)
	  {
	    Util.SetActiveRecursively(newParent, true);

      //handle extra layers if present
	    var sceneWorldInfo = newParent.GetComponent<SceneWorldInfo>();
	    if (sceneWorldInfo != null && sceneWorldInfo.ExtraLayers != null)
	    {
        foreach (GameObject extraLayer in sceneWorldInfo.ExtraLayers)
        {
          if (extraLayer != null)
          {
            Util.SetActiveRecursively(extraLayer, true);
          }
        }
      }
		}
		
		//update the current layer
	  this.currentWorldParent = newParent;
	}
	
	private void HideAllLayers()
  {
    //physically disable the things we want to pretend no longer exist
    for ( int i = 0; i < this.transform.childCount; i++)
    {
      // Only direct children are looped over; the recursive call covers their descendants.
      Util.SetActiveRecursively(transform.GetChild(i).gameObject, false);
    }
  }

  public static SceneWorldManager GetCurrentManager()
  {
		// Yields null when no manager is in the scene, so the helpers below that dereference it
		// throw in that case.
		return FindObjectOfType(typeof(SceneWorldManager)) as SceneWorldManager;
	}

  /// <summary>
  /// Export needs both a manager and a selected level parent.
  /// </summary>
  public static bool CanExportLevel()
  {
	  SceneWorldManager sceneWorldManager = SceneWorldManager.GetCurrentManager();
	  if (sceneWorldManager == null)
	  {
	    return false;
		}

	  if (sceneWorldManager.currentWorldParent == null)
	  {
	    return false;
		}

	  return true;
	}
	
	public static void InitForExport()
  {
	  GetCurrentManager().RefreshLevelParent();
	}

  public static string GetCurrentLevelName()
  {
    return GetCurrentManager().currentWorldParent.name;
  }

  public static List<PlaceableWorldGoal> GetCurrentLevelGoals()
  {
    // Only active objects are searched, so goal managers in hidden layers are ignored.
    WorldGoalManager[] allLists = GetCurrentManager().gameObject.GetComponentsInChildren<WorldGoalManager>(false);
    WorldGoalManager list = null;

    if (allLists.Length > 1)
    {
      Debug.LogError("You have more than one Goal Manager in this layer! You should only have one.");
    }
    if (allLists.Length > 0)
    {
      // With several goal managers, the first one found is used after the error is logged.
      list = allLists[0];
    }
    
    //MISSING LIST! AAAGH!
    if (list == null)
    {
      Debug.LogError("You are MISSING a Goal Manager in this layer! Please add one and populate it with goals in the proper order.");

      //still need to simulate existence of lists for other cases below...
      List<PlaceableWorldGoal> allObjects =
        GetCurrentManager().gameObject.GetComponentsInChildren<PlaceableWorldGoal>(false).ToList();
      if (allObjects.Count > 1)
      {
        // Each title gets the "[X]: " prefix once, since titles already containing it are left
        // alone; the goal objects themselves are changed.
        allObjects.ForEach(x => x.Title = (x.Title.Contains("[X]:") ? x.Title : "[X]: " + x.Title));
      }
      return allObjects;
    }
    return list.WorldGoals;
  }

  public static PlaceableEntity[] GetCurrentLevelPlaceables()
  {
    // As with the goals, only active placeables are returned.
    return GetCurrentManager().gameObject.GetComponentsInChildren<PlaceableEntity>(false);
  }
}
