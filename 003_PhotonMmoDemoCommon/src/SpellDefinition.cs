using System;
using System.Collections.Generic;

using ExitGames.Common.Util;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public sealed class SpellDefinition : ActionDefinition, ITaggable
    {
        public SpellType Type { get; set; }
        public TargetSelector Selector { get; set; }

        /// <summary>
        /// Cooldown in milliseconds.
        /// </summary>
        public int Cooldown { get; set; }

        public List<SpellCastComponent> SpellCastComponents { get; set; }

        /// <summary>
        /// Radius of effect for area-of-effect spells.
        /// </summary>
        public float Radius { get; set; }

        /// <summary>
        /// If the spell targets a cone, this is the half-angle.
        /// </summary>
        public float ConeTargetingHalfRadians { get; set; }

        public int DelayMs { get; set; }
        public int AuxModelId { get; set; }

        /// <summary>
        /// Whether or not this should be displayed as combat text.
        /// </summary>
        public bool DisplayCombatText { get; set; }

        public float CameraFlourishInitialDelay { get; set; }
        public float CameraFlourishZoomInDuration { get; set; }
        public float CameraFlourishZoomIntensity { get; set; }
        public float CameraFlourishZoomedInWaitTime { get; set; }
        public float CameraFlourishZoomOutDuration { get; set; }

        /// <summary>
        /// By default a spell is single-target, selects every target and shows combat text. It
        /// therefore requires a target.
        /// </summary>
        public SpellDefinition()
        {
            Type = SpellType.SingleTarget;
            Selector = TargetSelector.SelectAll;
            Tags = new List<string>();
            SpellCastComponents = new List<SpellCastComponent>();
            DisplayCombatText = true;
        }

        /// <summary>
        /// Only these two types need a target; every other SpellType returns false.
        /// </summary>
        public bool RequiresTarget()
        {
            return Type == SpellType.SingleTarget || Type == SpellType.AreaOfEffectTargeted;
        }

        /// <summary>
        /// If the selector is Friendly, us only if friendly.
        /// If it is Non-Friendly, we need non-friendly.
        /// </summary>
        public bool ShouldSelectTarget(bool isFriendly)
        {
            // A Selector value other than these three selects nothing.
            return Selector == TargetSelector.SelectAll ||
                (Selector == TargetSelector.SelectFriendly && isFriendly) ||
                (Selector == TargetSelector.SelectNonFriendly && !isFriendly);
        }

        public float ProjectileSpeed { get; set; }
        public int NGIconGuid { get; set; }

        /// <summary>
        /// All tags to be applied to this action.
        /// </summary>
        public List<string> Tags { get; set; }
    }
}
