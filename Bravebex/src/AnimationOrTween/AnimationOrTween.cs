#region Using Directives

using UnityEngine;

#endregion Using Directives

namespace AnimationOrTween
{
    /// <summary>
    /// Playback direction.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// Reverse and Forward are -1 and +1 so the value can be used as a sign; Toggle is zero and
        /// picks neither way.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>
    /// Enable condition of the list.
    /// </summary>

    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay = 1,
        IgnoreDisabledState = 2,
    }

    /// <summary>
    /// Disable condition of the list.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// Signs match Direction, so a disable condition can be compared against the direction that
        /// just finished playing.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
} // namespace AnimationOrTween
