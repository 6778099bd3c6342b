using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Base class for global game setting files saved to disk.
    /// </summary>
    public class DefinitionFile<T>
    {
        /// <summary>
        /// Global setting definitions array
        /// </summary>
        private T[] definitions;

        public DefinitionFile() { }

        public T[] Definitions
        {
            get { return definitions; }
            set { definitions = value; }
        }

        /// <summary>
        /// Saves the <paramref name="definitions"/> to file.
        /// </summary>
        public static void SaveToFile(T[] definitions, string path, params Type[] extraTypes)
        {
            // The file at path is created or overwritten.
            using (StreamWriter sw = new StreamWriter(path))
            {
                var that = new DefinitionFile<T>();
                that.Definitions = definitions;
                // Line endings are fixed to CRLF whatever the platform, so saved files look the
                // same everywhere.
                sw.NewLine = "\r\n";
                // extraTypes must list every subclass that can appear in the array; without them
                // XmlSerializer cannot write derived instances.
                XmlSerializer serializer = new XmlSerializer(that.GetType(), extraTypes);
                serializer.Serialize(sw, that);
            }
        }

        /// <summary>
        /// Loads our global data settings from the definition file <paramref name="path"/>, or returns null if the file does not exist.
        /// </summary>
        public static DefinitionFile<T> LoadFromFile(string path, params Type[] extraTypes)
        {
            // Stays null when the file is missing; callers must handle null rather than an
            // exception.
            DefinitionFile<T> data = null;

            if (File.Exists(path))
            {
                using (var sr = new StreamReader(path))
                using (var xr = XmlReader.Create(sr, CreateSafeReaderSettings()))
                {
                    var serializer = new XmlSerializer(typeof(DefinitionFile<T>), extraTypes);
                    data = serializer.Deserialize(xr) as DefinitionFile<T>;
                }
            }
            return data;
        }

        /// <summary>
        /// Same XML format as LoadFromFile, read from a string; the same extraTypes must be passed.
        /// </summary>
        public static DefinitionFile<T> LoadFromText(string text, params Type[] extraTypes)
        {
            DefinitionFile<T> data = null;
            using (var sr = new StringReader(text))
            using (var xr = XmlReader.Create(sr, CreateSafeReaderSettings()))
            {
                var serializer = new XmlSerializer(typeof(DefinitionFile<T>), extraTypes);
                data = serializer.Deserialize(xr) as DefinitionFile<T>;
            }
            return data;
        }

        private static XmlReaderSettings CreateSafeReaderSettings()
        {
            // DTDs are refused and no resolver is set, so no external entities or documents are
            // fetched while reading.
            return new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        }
    }
}
