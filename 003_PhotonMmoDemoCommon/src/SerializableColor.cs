using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A colour with red, green, blue and alpha components from 0 to 1.
    /// </summary>
    [Serializable]
    public struct SerializableColor
    {
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        public float A { get; set; }

        /// <summary>
        /// Opaque white, which leaves a tinted texture unchanged.
        /// </summary>
        public static SerializableColor White
        {
            get { return new SerializableColor { R = 1, G = 1, B = 1, A = 1 }; }
        }
    }
}
