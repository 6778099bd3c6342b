/*
 * Deserializes a dictionary that maps audio contexts to lists of integer ids. Each XML key is read
 * as an enum member name, and the other members come from the SerializableDictionary base.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Photon.MmoDemo.Common;

[Serializable]
public sealed class AudioContextSerializableDictionary
    : SerializableDictionary<AudioContext, System.Collections.Generic.List<int>> {
    public AudioContextSerializableDictionary() {
    }

    public AudioContextSerializableDictionary(SerializationInfo info, StreamingContext context)
        : base(info, context) {
    }

    /// <summary>
    /// Consumes the whole AudioContext element even when its text names no member, so the reader is
    /// left after the key either way.
    /// </summary>
    protected override bool TryReadKey(XmlReader reader, XmlSerializer keySerializer, out AudioContext key) {
        reader.ReadStartElement("AudioContext");
        var keyStr = reader.ReadString();
        var result = TryGetAudioContextForString(keyStr, out key);
        reader.ReadEndElement();
        return result;
    }

    private static bool TryGetAudioContextForString(string str, out AudioContext outAudioContext) {
        foreach (AudioContext ctxt in Enum.GetValues(typeof(AudioContext))) {
            if (ctxt.ToString().Equals(str)) {
                outAudioContext = ctxt;
                return true;
            }
        }
        // A failed match still assigns Aggro because out parameters must be set; the false result
        // marks the key as unusable.
        outAudioContext = AudioContext.Aggro;
        return false;
    }
}
