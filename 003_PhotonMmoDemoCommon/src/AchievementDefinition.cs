/*
 * Holds one achievement's settings as a mutable data object: the IDefinition Id and Name, plus its
 * type, triggering event id, list of stages, icon id and comparison mode. Each property is a plain
 * get/set over its own private field with no checks, so whoever fills it must validate.
 */
using System;
using System.Collections.Generic;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// [Serializable] marks the private fields for runtime serialization, so renaming or removing
    /// them changes the serialized shape.
    /// </summary>
    [Serializable]
    public class AchievementDefinition : IDefinition
    {
        private int _id;

        private string _name;

        private AchievementType _type;

        private int _eventId;

        private List<AchievementStage> _stages;

        private int _iconId;

        private AchievementComparisonType _comparisonType;


        /// <summary>
        /// Gives every member a known, non-null value so a new definition is usable before it is
        /// filled; Stages starts as an empty list rather than null.
        /// </summary>
        public AchievementDefinition()
        {
            Id = 0;
            Name = "";
            Stages = new List<AchievementStage>();
            Type = AchievementType.Repeat;
            EventId = 0;
            IconId = 0;
            ComparisonType = AchievementComparisonType.Equal;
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
        ///   The internal name of the achievement.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

        public AchievementType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int EventId
        {
            get { return _eventId; }
            set { _eventId = value; }
        }

        /// <summary>
        /// The setter stores the given list reference as is, so assigning null undoes the
        /// constructor's empty-list default.
        /// </summary>
        public List<AchievementStage> Stages
        {
            get { return _stages; }
            set { _stages = value; }
        }

        public int IconId
        {
            get { return _iconId; }
            set { _iconId = value; }
        }

        public AchievementComparisonType ComparisonType
        {
            get { return _comparisonType; }
            set { _comparisonType = value; }
        }
    }

}
