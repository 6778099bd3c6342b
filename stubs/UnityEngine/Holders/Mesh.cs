// Stand-in for the Unity engine (UnityEngine): Mesh, MeshFilter and BoneWeight as plain holders of mesh data.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct BoneWeight
    {
        public int boneIndex0;
        public float weight0;
    }

    /// <summary>Mesh arrays; as in Unity, the getters and setters copy the arrays.</summary>
    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector3[] normalArray = new Vector3[0];
        private Vector2[] uvArray = new Vector2[0];
        private int[] triangleArray = new int[0];
        private Matrix4x4[] bindposeArray = new Matrix4x4[0];
        private BoneWeight[] boneWeightArray = new BoneWeight[0];

        public Mesh()
        {
            this.name = "";
        }

        public Vector3[] vertices
        {
            get { return Copy(this.vertexArray); }
            set { this.vertexArray = Copy(value); }
        }

        public Vector3[] normals
        {
            get { return Copy(this.normalArray); }
            set { this.normalArray = Copy(value); }
        }

        public Vector2[] uv
        {
            get { return Copy(this.uvArray); }
            set { this.uvArray = Copy(value); }
        }

        public int[] triangles
        {
            get { return Copy(this.triangleArray); }
            // Indices are stored unchecked, while Unity rejects triangles that refer past the
            // vertex count and logs an error.
            set { this.triangleArray = Copy(value); }
        }

        public Matrix4x4[] bindposes
        {
            get { return Copy(this.bindposeArray); }
            set { this.bindposeArray = Copy(value); }
        }

        public BoneWeight[] boneWeights
        {
            get { return Copy(this.boneWeightArray); }
            set { this.boneWeightArray = Copy(value); }
        }

        public int vertexCount
        {
            get { return this.vertexArray.Length; }
        }

        public Bounds bounds { get; set; }

        /// <summary>Sets bounds to the box around the vertices.</summary>
        public void RecalculateBounds()
        {
            if (this.vertexArray.Length == 0)
            {
                this.bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(this.vertexArray[0], Vector3.zero);
            foreach (Vector3 v in this.vertexArray)
            {
                b.Encapsulate(v);
            }
            this.bounds = b;
        }

        private static T[] Copy<T>(T[] array)
        {
            return array == null ? new T[0] : (T[])array.Clone();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>The filter's mesh (the same object as sharedMesh here).</summary>
        public Mesh mesh
        {
            // Unity gives the filter its own copy of the shared mesh on first use. Here, edits
            // made through mesh change every filter that shares that mesh.
            get { return this.sharedMesh; }
            set { this.sharedMesh = value; }
        }
    }
}
