/*
 * Serializable audio set with an id, a name and audio asset ids grouped by context; the
 * constructor leaves Name and AudioAssets non-null.
 */
using System;
using System.Xml.Serialization;
using Photon.MmoDemo.Common;

[Serializable]
public class AudioSetDefinition : IDefinition {
    public AudioSetDefinition() {
        Id = 0;
        Name = string.Empty;
        AudioAssets = new AudioContextSerializableDictionary();
    }

    public int Id { get; set; }

    public string Name { get; set; }

    public AudioContextSerializableDictionary AudioAssets { get; set; }
}
