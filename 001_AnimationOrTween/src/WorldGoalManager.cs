/*
 * Holds an inspector-assigned list of placeable world goals.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldGoalManager : MonoBehaviour
{
    public List<PlaceableWorldGoal> WorldGoals;
}
