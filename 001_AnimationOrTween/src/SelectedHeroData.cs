/*
 * Holds a chosen hero's definition, level and instance id; appearance and name are read through
 * the definition.
 */
using Photon.MmoDemo.Common;

public class SelectedHeroData
{
    public HeroDefinition HeroDefinition { get; set; }

    public CharacterAppearance Appearance
    {
        get
        {
            return this.HeroDefinition.Appearance;
        }
    }

    public string HeroDefinitionName
    {
        get { return this.HeroDefinition.Name; }
    }

    public int Level { get; set; }

    public string HeroInstanceId { get; set; }
}
