/*
 * Loads one named set of definitions from a downloaded file and serves them read-only, sorted by
 * Id unless a subclass turns sorting off. The constructor starts a binary .dat download; any
 * loader or parse error there triggers one fallback to a compressed XML file, and an error on that
 * path is stored in Error. Complete becomes true on both success and final failure, so callers
 * must check Error, and the subclass hook runs only after a successful load. Progress mirrors
 * whichever loader is active.
 */
using Photon.MmoDemo.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DefinitionController<T> where T : Photon.MmoDemo.Common.IDefinition
{
    private T[] definitions;
    private Type[] extraTypes;
    private string definitionAssetName;
    public float Progress { get; private set; }
    public bool Complete { get; private set; }
    public string Error { get; private set; }
    /// <summary>
    /// True while the binary load is in flight, so the first error falls back to XML instead of
    /// failing.
    /// </summary>
    private bool isErrorFromNewLoadingMethod;
    protected virtual bool DoSortById { get { return true; } }

    protected DefinitionController (string definitionAssetName, params Type[] extraTypes)
    {
        this.extraTypes = extraTypes;
        this.definitionAssetName = definitionAssetName;

        LoadBinaryDefinitions(definitionAssetName);
    }

    // this should be seen as a read-only property and the definitions inside it shouldn't be cached or modified
    public IEnumerable<T> Definitions {
        // Throws until loading finishes; after a failed load it returns null.
        get {
            if (!Complete) {
                throw new InvalidOperationException("Illegal access of incomplete definition");
            }
            return definitions;
        } 
    }

    private static int SortByIdFunc(T x, T y) {
        return x.Id.CompareTo(y.Id);
    }

    public T FindById(int id) {
        if (!Complete) {
            throw new InvalidOperationException("Illegal access of incomplete definition");
        }
        if (definitions == null) {
            return default(T);
        }
        // An id of 0 is never looked up, even if a definition carries it.
        if (id == 0) {
            return default(T);
        }
        
        if (DoSortById == false)
        {
            Debug.LogWarning("Using FindById on an DefinitionController of type " + typeof(T) + " that doesn't have sorting by ID -- this will be slow");
            return definitions.FirstOrDefault(def => def.Id == id);
        }
        
        // Binary search over the Id-sorted array. For example, with Ids [2,5,9,14] and target 9,
        // mid index 1 holds 5, so min becomes 2; mid index 2 then holds 9 and is returned. When
        // Ids are duplicated, whichever copy is hit first is returned.
        var minIndex = 0;
        var maxIndex = definitions.Length - 1;

        while (minIndex <= maxIndex) {
            // Halving the difference avoids the overflow that min + max could hit.
            var midIndex = minIndex + ((maxIndex - minIndex) >> 1);
            
            var midDefinition = definitions[midIndex];
            if (midDefinition.Id == id) {
                return midDefinition;
            }

            if (midDefinition.Id < id) {
                minIndex = midIndex + 1;
            } else {
                maxIndex = midIndex - 1;
            }
        }
        
        return default(T);
    }

    void LoadXmlDefinitions(string definitionAssetName)
    {
        isErrorFromNewLoadingMethod = false;

        var loader = new ZipLoader();
        loader.OnLoad += OnXmlTextLoaded;
        loader.OnError += OnDefinitionLoaderError;
        loader.OnProgressUpdate += OnDownloadProgress;
        loader.Load(definitionAssetName + ".bzip2", null);
    }

    void LoadBinaryDefinitions(string definitionAssetName)
    {
        isErrorFromNewLoadingMethod = true;

        var loader = new FileDownloader();
        loader.OnLoad += OnBinaryDefinitionsLoaded;
        loader.OnError += OnDefinitionLoaderError;
        loader.OnProgressUpdate += OnDownloadProgress;
        loader.Load(definitionAssetName + ".dat", null);
    }

    void OnDownloadProgress(float progress)
    {
        Progress = progress;
    }

    /// <summary>
    /// A failure on the binary path, including a parse failure, retries once as XML; a second
    /// failure ends loading with Complete set and no definitions.
    /// </summary>
    void OnDefinitionLoaderError(string error)
    {
        if (isErrorFromNewLoadingMethod)
        {
            Debug.LogWarning("Failed to load new definition file for " + definitionAssetName + " with error '" + error + "', falling back to XML loading");

            LoadXmlDefinitions(definitionAssetName);
        }
        else
        {
            Error = error;
            Complete = true;
        }
    }

    void OnXmlTextLoaded(string uncompressedText)
    {
        var definitionFile = DefinitionFile<T>.LoadFromText(uncompressedText, extraTypes);
        if (definitionFile == null)
        {
            OnDefinitionLoaderError("failed to load XML definition file");
            return;
        }

        definitions = definitionFile.Definitions;
        if (DoSortById)
        {
            // Sorting here is what makes the binary search in FindById valid.
            Array.Sort(definitions, SortByIdFunc);
        }
        
        Complete = true;

        OnDefinitionsLoaded();
    }

    void OnBinaryDefinitionsLoaded(WWW www)
    {
        var bytes = www.bytes;

        var definitionFile = BinaryDefinitionFile<T>.LoadFromBytes(bytes);
        if (definitionFile == null)
        {
            OnDefinitionLoaderError("failed to load binary definition file");
            return;
        }

        definitions = definitionFile.Definitions;
        if (DoSortById)
        {
            Array.Sort(definitions, SortByIdFunc);
        }
        Complete = true;

        // Runs after Complete is set, so overrides may read Definitions.
        OnDefinitionsLoaded();
    }

    // subclasses override this
    protected virtual void OnDefinitionsLoaded()
    {
    }
}
