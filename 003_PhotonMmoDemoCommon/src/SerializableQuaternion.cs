using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Data structure that represents the rotational state of an object in three-space.
    /// </summary>
    [Serializable]
    public struct SerializableQuaternion
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float W { get; set; }

        /// <summary>
        /// Performs an explicit conversion from a <see cref="SerializableQuaternion"/> to a normal array.
        /// </summary>
        /// <param name="q">The <see cref="SerializableQuaternion"/>.</param>
        /// <returns>The equivalent normal array.</returns>
        public static explicit operator float[](SerializableQuaternion q)
        {
            // The array order is W, X, Y, Z, not the X, Y, Z, W order of the properties and
            // ToString; the array constructor reads the same order, so the two round-trip.
            return new[] { q.W, q.X, q.Y, q.Z };
        }

        /// <summary>
        /// Gets a <see cref="SerializableQuaternion"/> containing no rotation.
        /// </summary>
        public static SerializableQuaternion Identity
        {
            // W = 1 with a zero vector part is the unit quaternion, which leaves any vector
            // unrotated.
            get { return new SerializableQuaternion { W = 1, X = 0, Y = 0, Z = 0 }; }
        }

        /// <summary>
        /// Converts the quaternion to heading, pitch, and bank (yaw, pitch, roll).
        /// </summary>
        /// <returns>The <see cref="SerializableVector3"/> containing the yaw, pitch, and bank.</returns>
        public SerializableVector3 ToEuler()
        {
            float heading, pitch, bank;
            // This term is the sine of the pitch; values near plus or minus one mean the pitch is
            // close to straight up or down.
            float test = -2 * (Y * Z - W * X);
            // Near ±90° pitch, heading and bank become coupled (gimbal lock), so bank is fixed at
            // zero and the whole turn is put into heading; this also keeps Asin clear of arguments
            // just outside [-1, 1] from rounding.
            if (Math.Abs(test) > 0.9999f)
            {
                // Scales π/2 by the sign-bearing test value, so test = 0.99995 gives about 1.5707
                // radians.
                pitch = (float)Math.PI / 2 * test;
                heading = (float)Math.Atan2(-X * Z + W * Y, 0.5f - Y * Y - Z * Z);
                bank = 0;
            }
            else
            {
                pitch = (float)Math.Asin(test);
                heading = (float)Math.Atan2(X * Z + W * Y, 0.5f - X * X - Y * Y);
                bank = (float)Math.Atan2(X * Y + W * Z, 0.5f - X * X - Z * Z);
            }
            // Angles come back in radians, packed as X = heading, Y = pitch, Z = bank, the same
            // layout FromEuler reads.
            return new SerializableVector3 { X = heading, Y = pitch, Z = bank };
        }

        /// <summary>
        /// Creates a quaternion of the specified heading.
        /// </summary>
        /// <param name="heading">The heading.</param>
        /// <returns>The quaternion representation.</returns>
        public static SerializableQuaternion FromHeading(float heading)
        {
            // Half angles are used because a quaternion for a turn θ holds cos(θ/2) and sin(θ/2);
            // a heading of π gives W = 0 and Y = 1.
            var cy = (float)Math.Cos(heading * 0.5);
            var sy = (float)Math.Sin(heading * 0.5);

            var w = cy;
            const float x = 0;
            // Only Y is non-zero, so the rotation is about the Y axis alone, matching the Y term
            // that ToEuler uses for heading.
            var y = sy;
            const float z = 0;
            return new SerializableQuaternion { W = w, X = x, Y = y, Z = z };
        }

        /// <summary>
        /// Creates a quaternion from the heading, pitch, bank (in that order) representation.
        /// </summary>
        /// <param name="hpb">The heading pitch bank (in radians).</param>
        /// <returns>The equivalent quaternion.</returns>
        public static SerializableQuaternion FromEuler(SerializableVector3 hpb)
        {
            // Components X, Y and Z of the vector are taken as heading, pitch and bank in radians;
            // zero input gives W = 1, X = Y = Z = 0, the identity.
            var c1 = (float)Math.Cos(hpb.X * 0.5);
            var s1 = (float)Math.Sin(hpb.X * 0.5);
            var c2 = (float)Math.Cos(hpb.Y * 0.5);
            var s2 = (float)Math.Sin(hpb.Y * 0.5);
            var c3 = (float)Math.Cos(hpb.Z * 0.5);
            var s3 = (float)Math.Sin(hpb.Z * 0.5);

            var w = c1 * c2 * c3 + s1 * s2 * s3;
            var x = c1 * s2 * c3 + s1 * c2 * s3;
            var y = s1 * c2 * c3 - c1 * s2 * s3;
            var z = c1 * c2 * s3 - s1 * s2 * c3;
            return new SerializableQuaternion { W = w, X = x, Y = y, Z = z };
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", X, Y, Z, W);
        }


        public SerializableQuaternion(float[] quaternion)
            : this()
        {
            // The array must hold at least four elements in W, X, Y, Z order; a shorter array
            // throws IndexOutOfRangeException and a null one throws NullReferenceException.
            W = quaternion[0];
            X = quaternion[1];
            Y = quaternion[2];
            Z = quaternion[3];
        }
    }
}
