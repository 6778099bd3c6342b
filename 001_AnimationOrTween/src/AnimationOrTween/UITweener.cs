namespace AnimationOrTween
{
    /// <summary>
    /// Whether this tween should play forward or in reverse by default.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// The values are the signed direction, so -1, 0 and 1 can multiply or be compared as a
        /// sign.
        /// </summary>
        Reverse = -1,
        /// <summary>
        /// Toggle is zero, so an unset direction means toggle.
        /// </summary>
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>
    /// What to do if the target game object is initially disabled.
    /// </summary>

    public enum EnableCondition
    {
        /// <summary>
        /// Zero means the default does not enable the object.
        /// </summary>
        DoNothing = 0,
        EnableThenPlay = 1,
    }

    /// <summary>
    /// What to do with the target game object when the tween has finished.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// The signs match Direction, so an end state can be compared against the tween's direction
        /// value.
        /// </summary>
        DisableAfterReverse = -1,
        /// <summary>
        /// Zero means the default never disables the object.
        /// </summary>
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}
