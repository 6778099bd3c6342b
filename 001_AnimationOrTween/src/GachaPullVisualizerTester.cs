using UnityEngine;
using System.Collections.Generic;
using Photon.MmoDemo.Common;

/// <summary>
/// Editor-only test object that removes itself in player builds and whenever a GameController
/// exists.
/// </summary>
public class GachaPullVisualizerTester : MonoBehaviour
{
    [SerializeField]
    GachaPullVisualizer visualizer;

    List<HeroDefinition> heroDefs;
    int pullingHeroIndex = 0;
    int multiPullCount = 2;

    void Awake()
    {
        if(Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
        {
            Debug.LogError("Gacha Pull Visualizer Tester should be on a game object marked editor only");
            Destroy(gameObject);
            return;
        }

        if(GameController.Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // The definition controllers are created here because no GameController exists to set them
        // up.
        ArmorSetDefinitionController.Instantiate();
        AudioSetDefinitionController.Instantiate();
    }

    private void VisualizerOnModelsReady()
    {
        // Unsubscribing first makes the first summon fire only once.
        visualizer.OnReadyForFirstSummon -= VisualizerOnModelsReady;
        visualizer.GoToNextHero();
    }
}
