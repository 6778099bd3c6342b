using System;
using Photon.MmoDemo.Common;

/// <summary>
///   Definese the behavior of an emote
/// </summary>
[Serializable]
public sealed class EmoteDefinition : IDefinition, ILocalizedDefinition
{
    private int _id;

    private string _name;

    private string _displayName;

    private string _chatLocalizationKey;

    private EmoteAnimation _animation;

    private int _sortNumber;

    /// <summary>
    /// Defaults give a placeholder name and an empty chat key, never null. DisplayName stays null,
    /// and Id and SortNumber stay 0 until set.
    /// </summary>
    public EmoteDefinition()
    {
        Name = "Unnamed Emote";
        ChatLocalizationKey = string.Empty;
    }

    #region IDefinition Implementation

    /// <summary>
    ///   The Id of the definition.
    /// </summary>
    public int Id
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    ///   The internal name of the emote.
    /// </summary>
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public string DisplayName
    {
        get { return _displayName; }
        set { _displayName = value; }
    }

    #endregion

    /// <summary>
    ///   Gets or sets the chat localization key.
    /// </summary>
    public string ChatLocalizationKey {
        get { return _chatLocalizationKey; }
        set { _chatLocalizationKey = value;  }
    }

    public EmoteAnimation Animation {
        get { return _animation; }
        set { _animation = value; }
    }

    /// <summary>
    /// Plain stored value; nothing here enforces uniqueness or a range.
    /// </summary>
    public int SortNumber
    {
        get { return _sortNumber; }
        set { _sortNumber = value; }
    }
}
