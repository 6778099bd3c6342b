/*
 * Restores an array of definitions from compressed bytes, first unzipping them and then
 * binary-deserializing the result as this generic wrapper.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[System.Serializable]
public class BinaryDefinitionFile<T> {
    public T[] Definitions { get; set; }

    public static BinaryDefinitionFile<T> LoadFromBytes(byte[] zippedBytes) {
        byte[] bytes = null;

        try {
            bytes = Zipper.UnzipBytes(zippedBytes);
        } catch (System.Exception e) {
            Debug.LogError("error decompressing bytes: " + e.Message);
            // Any decompression failure is logged and yields null, so callers must check the
            // result.
            return null;
        }

        BinaryDefinitionFile<T> obj = null;

        using (var memoryStream = new MemoryStream(bytes)) {
            var formatter = new BinaryFormatter();
            try {
                // The as cast gives null when the stream holds some other type, and
                // deserialization exceptions are logged and also leave obj null.
                obj = formatter.Deserialize(memoryStream) as BinaryDefinitionFile<T>;
            } catch (SerializationException e) {
                Debug.LogError("Deserialization error: " + e.Message);
            } catch (System.Exception e) {
                Debug.LogError(e.GetType().ToString() + " when trying to deserialize: " + e.Message);
            }
        }

        return obj;
    }
}
