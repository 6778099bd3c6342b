namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Spell definition ids the client treats specially.
    /// </summary>
    public enum WellknownActionId
    {
        /// <summary>
        /// The basic attack every hero has; spell ids start at 1.
        /// </summary>
        DefaultAttack = 1
    }
}
