using System.Collections.Generic;
using Photon.MmoDemo.Common;
using UnityEngine;

public class AudioSetDefinitionController : DefinitionController<AudioSetDefinition> {
    /// <summary>
    /// Expose instance of this singleton.
    /// </summary>
    private static AudioSetDefinitionController instance = null;
    /// <summary>
    /// Maps an asset id to its clip. A null value marks a load that has started but not finished.
    /// </summary>
    private Dictionary<int, AudioClip> LoadedAssets;

    /// <summary>
    /// Singletons cannot be publicly constructed, but we want to keep the singleton aspect large projects, thus extention that use
    /// short hand calling.
    /// </summary>
    private AudioSetDefinitionController()
        : base("AudioSetDefinitions") {
        LoadedAssets = new Dictionary<int, AudioClip>();
    }

    /// <summary>
    /// Gets the instance of this singleton.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static AudioSetDefinitionController Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Create instance and populate with data.
    /// </summary>
    /// <returns>
    /// instance of AudioSetDefinitionController.
    /// </returns>
    public static AudioSetDefinitionController Instantiate() {
        return instance = new AudioSetDefinitionController();
    }

    public void ClearLoadedAssets() {
        LoadedAssets.Clear();
    }

    /// <summary>
    /// Id 0 is taken as no audio set and is ignored.
    /// </summary>
    public void LoadAudioSet(int id) {
        if (id == 0) {
            return;
        }

        var audioSet = FindById(id);
        if (audioSet == null) {
            Debug.LogWarning("couldn't load audio set id " + id);
            return;
        }

        if (audioSet.AudioAssets == null) {
            Debug.LogWarning("No audio assets contained in audio set definition: " + audioSet.Name);
            return;
        }

        foreach (var context in audioSet.AudioAssets.Keys) {
            foreach (var assetId in audioSet.AudioAssets[context]) {
                // The null placeholder goes in before the async load starts. This way an id shared
                // by several sets is requested only once.
                if (LoadedAssets.ContainsKey(assetId) == false) {
                    LoadedAssets.Add(assetId, null);
                    AssetLoader.Instance.LoadAsset(assetId, (loadedAssetId, obj) => {
                        // Stores null if the loaded object is not an AudioClip.
                        LoadedAssets[loadedAssetId] = obj as AudioClip;
                    }, LoadingType.Async, 0);
                }
            }
        }
    }

    /// <summary>
    /// Returns the audio clip array for a particular context from one or more AudioSetDefinitions.
    /// </summary>
    /// <param name="context">Context.</param>
    /// <param name="definitionIds">Definition identifiers to check through.</param>
    public IEnumerable<AudioClip> GetClipsForContextFromSets(AudioContext context, params int[] definitionIds) {
        // Unknown set ids are skipped with a warning. Sets without the context add nothing.
        foreach (var setId in definitionIds) {
            var set = FindById(setId);
            if (set == null) {
                Debug.LogWarning("couldn't find audio PLAY id " + setId);
                continue;
            }

            List<int> ids;
            if (((SerializableDictionary<AudioContext, List<int>>) set.AudioAssets).TryGetValue(context, out ids) == false) {
                continue;
            }
            foreach (var id in ids) {
                AudioClip clip;
                // An id still loading yields a null clip, so callers may receive nulls. Ids never
                // loaded are skipped.
                if (LoadedAssets.TryGetValue(id, out clip)) {
                    yield return clip;
                }
            }
        }
    }
}
