/*
 * Serializable, sealed holder for three spell-cast settings: a mirror-delay flag, a delay in
 * milliseconds and a cast model id. Each is a plain get/set property over a private field, with no
 * validation.
 */
namespace Photon.MmoDemo.Common
{
    using System;

    [Serializable]
    public sealed class SpellCastComponent
    {
        private bool m_MirrorSpellDelay;
        /// <summary>
        /// Starts at 0 until set, and there is no range check, so negative values are stored as
        /// given.
        /// </summary>
        private int m_DelayMs;
        private int m_CastModelId;

        public bool MirrorSpellDelay
        {
            get
            {
                return m_MirrorSpellDelay;
            }
            set
            {
                m_MirrorSpellDelay = value;
            }
        }

        public int DelayMs
        {
            get
            {
                return m_DelayMs;
            }
            set
            {
                m_DelayMs = value;
            }
        }

        public int CastModelId
        {
            get
            {
                return m_CastModelId;
            }
            set
            {
                m_CastModelId = value;
            }
        }
    }
}
