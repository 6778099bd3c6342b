using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Provides compression methods for Vector3 and rotation for state transmission.
    /// </summary>
    public static class Compression
    {
        private const float TwoPi = 2 * (float)Math.PI;

        /// <summary>
        /// Atan2 wraps any angle into [-pi, pi]; the divide, +1 and *0.5 then map that onto [0.25,
        /// 0.75]. For example, 0 maps to 0.5 and pi maps to 0.75.
        /// </summary>
        public static float NormalizeAngle(float angle)
        {
            float mappedAngle = (float)Math.Atan2(Math.Sin(angle), Math.Cos(angle));
            return (mappedAngle / TwoPi + 1) * 0.5f;
        }


        /// <summary>
        /// Each component becomes NormalizeAngle * 32767, truncated toward zero; an angle of 0
        /// becomes 16383.
        /// </summary>
        public static short[] EulerToShortArray(SerializableVector3 hpb)
        {
            return new short[]
                {
                    (short) (NormalizeAngle(hpb.X) * 32767),
                    (short) (NormalizeAngle(hpb.Y) * 32767),
                    (short) (NormalizeAngle(hpb.Z) * 32767)
                };
        }


        public static float ExpandAngle(float angle)
        {
            return (angle - 0.5f) * 2 * 2 * (float)Math.PI;
        }

        public static SerializableVector3 EulerFromShortArray(short[] hpb)
        {
            return new SerializableVector3
                {
                    X = ExpandAngle(hpb[0]) / 32767,
                    Y = ExpandAngle(hpb[1]) / 32767,
                    Z = ExpandAngle(hpb[2]) / 32767
                };
        }

        /// <summary>
        /// Fixed scale of 127 steps per unit, so precision is 1/127 and the cast truncates toward
        /// zero; 1.0 packs to 127.
        /// </summary>
        private static short VelocityComponentToShort(float s)
        {
            float value = s * 127f;
            return (short)value;
        }

        private static float VelocityComponentFromShort(short s)
        {
            return s / 127f;
        }

        public static short[] VelocityToShortArray(SerializableVector3 v)
        {
            return new short[]
                {
                    VelocityComponentToShort(v.X), 
                    VelocityComponentToShort(v.Y), 
                    VelocityComponentToShort(v.Z) 
                };
        }

        public static SerializableVector3 VelocityFromShortArray(short[] v)
        {
            return new SerializableVector3
                {
                    X = VelocityComponentFromShort(v[0]),
                    Y = VelocityComponentFromShort(v[1]),
                    Z = VelocityComponentFromShort(v[2])
                };
        }

        /// <summary>Sends a float as a short.</summary>
        /// <example>
        /// Client:
        /// 
        /// <code>
        /// 
        /// // SPEED is assumed to be in the range [-15.0f, 15.0f]
        /// short s_speed = Compression.PackFloatToShortInRange(-15.0f, 15.0f, 1.583f);
        /// 
        /// // Network trip simulation
        /// float network_speed = Compression.UnpackShortToFloatInRange(-15.0f, 15.0f, s_speed);
        /// </code>
        /// </example>
        public static short PackFloatToShortInRange(float min, float max, float value)
        {
            // Maps min to -32767 and scales linearly towards max. In [-15, 15], 1.583 gives 65535
            // * 16.583 / 30 - 32767, which is about 3458.
            return (short)Math.Min(65535f * (value - min)/(max - min) - 32767f, 32767f);
        }

        /// <summary>Gets a float from a short.</summary>
        /// <example>
        /// Client:
        /// 
        /// <code>
        /// 
        /// // SPEED is assumed to be in the range [-15.0f, 15.0f]
        /// short s_speed = Compression.PackFloatToShortInRange(-15.0f, 15.0f, 1.583f);
        /// 
        /// // Network trip simulation
        /// float network_speed = Compression.UnpackShortToFloatInRange(-15.0f, 15.0f, s_speed);
        /// </code>
        /// </example>
        public static float UnpackShortToFloatInRange(float min, float max, short value)
        {
            // Inverse of PackFloatToShortInRange; it needs the same min and max that were used for
            // packing. 3458 gives (3458 + 32767) / 65535, which is about 0.5528.
            float normalized = (value + 32767f) / 65535f;

            return min + (max - min) * normalized;   // -> 1.58f
        }

    }
}
