/*
 * Holds level definitions in file order and fills in each level's experience range after loading,
 * so a level can be found by its number or by an experience total.
 */
using Photon.MmoDemo.Common;
using System;
using System.Linq;

public class LevelDefinitionController : DefinitionController<LevelDefinition>
{
    private static LevelDefinitionController instance = null;

    public static LevelDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static LevelDefinitionController Instantiate()
    {
        return instance = new LevelDefinitionController();
    }

    /// <summary>
    /// Sorting stays off because levels are addressed by position, so FindById scans and logs a
    /// warning.
    /// </summary>
    protected override bool DoSortById
    {
        get
        {
            return false;
        }
    }

    private LevelDefinitionController()
        : base("Levels")
    {
    }

    protected override void OnDefinitionsLoaded() {
        base.OnDefinitionsLoaded();
        // recalculate experience data since server doesn't do this (and can't)
        CalculateLevels();
    }

    public LevelDefinition GetDefinitionForLevel(Int32 level)
    {
        // Level 1 maps to the first definition; level 0 or a level past the count throws.
        return Definitions.ElementAt(level - 1);
    }

    public LevelDefinition GetDefinitionForExperience(Int32 experience)
    {
        LevelDefinition foundLevel = null;
        // Returns the first level whose range ends at or above the total; totals past the last
        // level map to the last one.
        foreach (var level in Definitions)
        {
            if (experience <= level.EndExperience)
            {
                foundLevel = level;
                break;
            }
        }

        if (foundLevel == null)
        {
            var last = Definitions.LastOrDefault();
            if (last != null && experience > last.EndExperience)
            {
                foundLevel = last;
            }
        }

        return foundLevel;
    }

    private void CalculateLevels()
    {
        Int32 accumulator = 0;
        // For example, spans of 100 and 150 give ranges 0 to 99 and 100 to 249.
        for (int i =0, len=Definitions.Count(); i<len; i++)
        {
            var level = Definitions.ElementAt(i);
            level.StartExperience = accumulator;
            accumulator += level.ExperienceSpan;
            level.EndExperience = accumulator - 1;
        }
    }
}
