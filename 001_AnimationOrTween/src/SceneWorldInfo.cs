/*
 * Marks a level parent with extra layers and a game mode.
 */
using UnityEngine;

public class SceneWorldInfo : MonoBehaviour
{
    public GameObject[] ExtraLayers;
    public DungeonLayerGameMode GameMode;
}
