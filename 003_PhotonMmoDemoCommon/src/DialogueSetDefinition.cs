/*
 * Holds a named set of dialogue tables, each mapping a string key to a list of strings.
 */
namespace Photon.MmoDemo.Common
{
    using System.Collections.Generic;

    public class DialogueSetDefinition : IDefinition
    {
        public SerializableDictionary<string, List<string>> Tables;

        /// <summary>
        /// Starts with a placeholder name and an empty, non-null table collection.
        /// </summary>
        public DialogueSetDefinition()
        {
            Name = "Unnamed Dialogue Set";
            Tables = new SerializableDictionary<string, List<string>>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
    }
}
