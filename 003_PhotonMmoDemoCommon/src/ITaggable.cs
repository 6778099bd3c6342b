using System.Collections.Generic;

namespace ExitGames.Common.Util
{
    /// <summary>
    /// A definition that carries free-form tags.
    /// </summary>
    public interface ITaggable
    {
        List<string> Tags { get; set; }
    }
}
