// Stand-in for the Unity engine (UnityEngine): Matrix4x4, column-vector convention as in Unity (mRowCol).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        /// <summary>
        /// The fields are declared row by row (m00, m01, m02, m03, m10 ...), so their memory and
        /// serialization order is row-major. Unity declares them column by column (m00, m10, m20,
        /// m30, m01 ...).
        /// </summary>
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        /// <summary>Element at row, column.</summary>
        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        /// <summary>Element by column-major index (0..15).</summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return this.m00;
                    case 1: return this.m10;
                    case 2: return this.m20;
                    case 3: return this.m30;
                    case 4: return this.m01;
                    case 5: return this.m11;
                    case 6: return this.m21;
                    case 7: return this.m31;
                    case 8: return this.m02;
                    case 9: return this.m12;
                    case 10: return this.m22;
                    case 11: return this.m32;
                    case 12: return this.m03;
                    case 13: return this.m13;
                    case 14: return this.m23;
                    case 15: return this.m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }

            set
            {
                switch (index)
                {
                    case 0: this.m00 = value; break;
                    case 1: this.m10 = value; break;
                    case 2: this.m20 = value; break;
                    case 3: this.m30 = value; break;
                    case 4: this.m01 = value; break;
                    case 5: this.m11 = value; break;
                    case 6: this.m21 = value; break;
                    case 7: this.m31 = value; break;
                    case 8: this.m02 = value; break;
                    case 9: this.m12 = value; break;
                    case 10: this.m22 = value; break;
                    case 11: this.m32 = value; break;
                    case 12: this.m03 = value; break;
                    case 13: this.m13 = value; break;
                    case 14: this.m23 = value; break;
                    case 15: this.m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        /// <summary>The inverse (general 4x4; zero when singular).</summary>
        public Matrix4x4 inverse
        {
            get
            {
                float[] m = new float[16];
                for (int i = 0; i < 16; i++)
                {
                    m[i] = this[i];
                }
                float[] inv = new float[16];
                inv[0] = m[5] * m[10] * m[15] - m[5] * m[11] * m[14] - m[9] * m[6] * m[15] + m[9] * m[7] * m[14] + m[13] * m[6] * m[11] - m[13] * m[7] * m[10];
                inv[4] = -m[4] * m[10] * m[15] + m[4] * m[11] * m[14] + m[8] * m[6] * m[15] - m[8] * m[7] * m[14] - m[12] * m[6] * m[11] + m[12] * m[7] * m[10];
                inv[8] = m[4] * m[9] * m[15] - m[4] * m[11] * m[13] - m[8] * m[5] * m[15] + m[8] * m[7] * m[13] + m[12] * m[5] * m[11] - m[12] * m[7] * m[9];
                inv[12] = -m[4] * m[9] * m[14] + m[4] * m[10] * m[13] + m[8] * m[5] * m[14] - m[8] * m[6] * m[13] - m[12] * m[5] * m[10] + m[12] * m[6] * m[9];
                inv[1] = -m[1] * m[10] * m[15] + m[1] * m[11] * m[14] + m[9] * m[2] * m[15] - m[9] * m[3] * m[14] - m[13] * m[2] * m[11] + m[13] * m[3] * m[10];
                inv[5] = m[0] * m[10] * m[15] - m[0] * m[11] * m[14] - m[8] * m[2] * m[15] + m[8] * m[3] * m[14] + m[12] * m[2] * m[11] - m[12] * m[3] * m[10];
                inv[9] = -m[0] * m[9] * m[15] + m[0] * m[11] * m[13] + m[8] * m[1] * m[15] - m[8] * m[3] * m[13] - m[12] * m[1] * m[11] + m[12] * m[3] * m[9];
                inv[13] = m[0] * m[9] * m[14] - m[0] * m[10] * m[13] - m[8] * m[1] * m[14] + m[8] * m[2] * m[13] + m[12] * m[1] * m[10] - m[12] * m[2] * m[9];
                inv[2] = m[1] * m[6] * m[15] - m[1] * m[7] * m[14] - m[5] * m[2] * m[15] + m[5] * m[3] * m[14] + m[13] * m[2] * m[7] - m[13] * m[3] * m[6];
                inv[6] = -m[0] * m[6] * m[15] + m[0] * m[7] * m[14] + m[4] * m[2] * m[15] - m[4] * m[3] * m[14] - m[12] * m[2] * m[7] + m[12] * m[3] * m[6];
                inv[10] = m[0] * m[5] * m[15] - m[0] * m[7] * m[13] - m[4] * m[1] * m[15] + m[4] * m[3] * m[13] + m[12] * m[1] * m[7] - m[12] * m[3] * m[5];
                inv[14] = -m[0] * m[5] * m[14] + m[0] * m[6] * m[13] + m[4] * m[1] * m[14] - m[4] * m[2] * m[13] - m[12] * m[1] * m[6] + m[12] * m[2] * m[5];
                inv[3] = -m[1] * m[6] * m[11] + m[1] * m[7] * m[10] + m[5] * m[2] * m[11] - m[5] * m[3] * m[10] - m[9] * m[2] * m[7] + m[9] * m[3] * m[6];
                inv[7] = m[0] * m[6] * m[11] - m[0] * m[7] * m[10] - m[4] * m[2] * m[11] + m[4] * m[3] * m[10] + m[8] * m[2] * m[7] - m[8] * m[3] * m[6];
                inv[11] = -m[0] * m[5] * m[11] + m[0] * m[7] * m[9] + m[4] * m[1] * m[11] - m[4] * m[3] * m[9] - m[8] * m[1] * m[7] + m[8] * m[3] * m[5];
                inv[15] = m[0] * m[5] * m[10] - m[0] * m[6] * m[9] - m[4] * m[1] * m[10] + m[4] * m[2] * m[9] + m[8] * m[1] * m[6] - m[8] * m[2] * m[5];
                float det = m[0] * inv[0] + m[1] * inv[4] + m[2] * inv[8] + m[3] * inv[12];
                Matrix4x4 result = new Matrix4x4();
                if (det == 0f)
                {
                    return result;
                }
                for (int i = 0; i < 16; i++)
                {
                    result[i] = inv[i] / det;
                }
                return result;
            }
        }

        /// <summary>Translation, rotation and scale: point' = pos + rot * (scale * point).</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
            Vector3 c1 = q * new Vector3(0f, s.y, 0f);
            Vector3 c2 = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = c0.x; m.m10 = c0.y; m.m20 = c0.z;
            m.m01 = c1.x; m.m11 = c1.y; m.m21 = c1.z;
            m.m02 = c2.x; m.m12 = c2.y; m.m22 = c2.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            this = TRS(pos, q, s);
        }

        /// <summary>Transforms a point, with the projective divide.</summary>
        public Vector3 MultiplyPoint(Vector3 v)
        {
            Vector3 r = this.MultiplyPoint3x4(v);
            float w = this.m30 * v.x + this.m31 * v.y + this.m32 * v.z + this.m33;
            // When w is 0, the point is returned without the projective divide. Unity always
            // multiplies by 1 / w, so it gives infinite or NaN components there. For w of 1, both
            // give the same result.
            return w != 0f && w != 1f ? r / w : r;
        }

        /// <summary>Transforms a point by the affine part.</summary>
        public Vector3 MultiplyPoint3x4(Vector3 v)
        {
            return new Vector3(
                this.m00 * v.x + this.m01 * v.y + this.m02 * v.z + this.m03,
                this.m10 * v.x + this.m11 * v.y + this.m12 * v.z + this.m13,
                this.m20 * v.x + this.m21 * v.y + this.m22 * v.z + this.m23);
        }

        /// <summary>Transforms a direction (no translation).</summary>
        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                this.m00 * v.x + this.m01 * v.y + this.m02 * v.z,
                this.m10 * v.x + this.m11 * v.y + this.m12 * v.z,
                this.m20 * v.x + this.m21 * v.y + this.m22 * v.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[row, k] * b[k, col];
                    }
                    r[row, col] = sum;
                }
            }
            return r;
        }
    }
}
