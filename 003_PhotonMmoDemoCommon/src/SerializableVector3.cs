using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Data structure that represents a position, direction or scale in three-space.
    /// </summary>
    [Serializable]
    public struct SerializableVector3
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public SerializableVector3(float x, float y, float z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Reads an array in X, Y, Z order, the order that ToFloatArray writes.
        /// </summary>
        public SerializableVector3(float[] vector)
            : this(vector[0], vector[1], vector[2])
        {
        }

        /// <summary>
        /// Gets a <see cref="SerializableVector3"/> with all components zero.
        /// </summary>
        public static SerializableVector3 Zero
        {
            get { return new SerializableVector3(0, 0, 0); }
        }

        /// <summary>
        /// X, Y, Z order, as the constructor reads them (WorldEntered unpacks velocities so).
        /// </summary>
        public static explicit operator float[](SerializableVector3 v)
        {
            return new[] { v.X, v.Y, v.Z };
        }

        public override string ToString()
        {
            return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", X, Y, Z);
        }
    }
}
