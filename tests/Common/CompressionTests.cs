/*
 * Round-trips angles, velocities, ranged floats and quaternions through the Compression packing
 * into shorts and back. Each test checks that the values survive to two or three decimal places.
 */
using System;
using Photon.MmoDemo.Common;
using Xunit;

namespace Tests.Common
{
    public class CompressionTests
    {
        private static float Wrap(float angle)
        {
            // Maps an angle into the range −π to π through atan2, so angles a whole turn apart
            // compare equal after packing.
            return (float)Math.Atan2(Math.Sin(angle), Math.Cos(angle));
        }

        [Fact]
        public void EulerAnglesSurvivePackingAsShorts()
        {
            var angles = new SerializableVector3(1.2f, -0.7f, 3f);

            var read = Compression.EulerFromShortArray(Compression.EulerToShortArray(angles));

            Assert.Equal(Wrap(angles.X), Wrap(read.X), 2);
            Assert.Equal(Wrap(angles.Y), Wrap(read.Y), 2);
            Assert.Equal(Wrap(angles.Z), Wrap(read.Z), 2);
        }

        [Fact]
        public void VelocityAndRangedFloatsSurvivePacking()
        {
            var read = Compression.VelocityFromShortArray(Compression.VelocityToShortArray(new SerializableVector3(0.5f, -1f, 0f)));
            Assert.Equal(0.5f, read.X, 2);
            Assert.Equal(-1f, read.Y, 2);

            // 2.5 is packed relative to the range −10 to 10 and must unpack to the same value at
            // two decimal places.
            short packed = Compression.PackFloatToShortInRange(-10f, 10f, 2.5f);
            Assert.Equal(2.5f, Compression.UnpackShortToFloatInRange(-10f, 10f, packed), 2);
        }

        [Fact]
        public void QuaternionEulerConversionRoundTrips()
        {
            var q = SerializableQuaternion.FromEuler(new SerializableVector3(0.5f, 0.3f, -0.2f));

            var euler = q.ToEuler();

            Assert.Equal(0.5f, euler.X, 3);
            Assert.Equal(0.3f, euler.Y, 3);
            Assert.Equal(-0.2f, euler.Z, 3);
            // The explicit cast to float[] and the array constructor must carry W through
            // unchanged.
            var array = (float[])q;
            Assert.Equal(q.W, new SerializableQuaternion(array).W);
        }
    }
}
