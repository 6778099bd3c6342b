/*
 * Holds one action's settings: Id and Name for IDefinition, DisplayName for ILocalizedDefinition,
 * plus an animation, a list of effects and a range. Properties are plain field accessors with no
 * validation; the constructor only supplies defaults.
 */
using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class ActionDefinition : IDefinition, ILocalizedDefinition
    {
        private int _id;

        private string _name;

        private string _displayName;

        private ActionEffectAnimation _animation;

        private List<ActionEffect> _effects;

        private float _range;


        /// <summary>
        /// Id is not assigned here, so it keeps the int default of 0; the strings start empty and
        /// Effects starts as an empty list so callers can add to it directly.
        /// </summary>
        public ActionDefinition()
        {
            Name = string.Empty;
            DisplayName = string.Empty;
            Effects = new List<ActionEffect>();
            Range = 0;
            Animation = ActionEffectAnimation.GenericNonTargetedSpell;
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
        ///   The internal name of the action.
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

        public ActionEffectAnimation Animation
        {
            get { return _animation; }
            set { _animation = value; }
        }

        /// <summary>
        /// Returns the same list instance held in the field, so callers' edits change this
        /// definition.
        /// </summary>
        public List<ActionEffect> Effects
        {
            get { return _effects; }
            set { _effects = value; }
        }


        public float Range
        {
            get { return _range; }
            set { _range = value; }
        }
    }
}
