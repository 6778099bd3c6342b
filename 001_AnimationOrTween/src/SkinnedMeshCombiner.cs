/*
 * Merges rigid child meshes into a skinned mesh, so that each child becomes part of one mesh bound
 * to a single bone. CombineChildren does the merge on the calling thread, swaps the result into
 * the SkinnedMeshRenderer, then deactivates the child objects. ThreadedCombineChildren reads the
 * same mesh and transform data into plain containers and gives them to a worker thread, which
 * builds a MeshConstructionData and passes it to a callback. Both paths append child vertices,
 * normals, UVs and bone weights after the parent's, and offset child triangle indices by the
 * vertex count so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Photon.MmoDemo.Common;
using UnityEngine;

public class SkinnedMeshCombiner
{
    #region Threaded Stuff

    /// <summary>
    /// Holds a mesh's arrays as plain data, and these arrays are all the worker thread reads of any
    /// mesh.
    /// </summary>
    private class StaticMeshData
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uvs;
        public int[] triangles;

        public static StaticMeshData CreateFromMesh(Mesh mesh)
        {
            return new StaticMeshData()
                       {vertices = mesh.vertices, normals = mesh.normals, uvs = mesh.uv, triangles = mesh.triangles};
        }
    }

    /// <summary>
    /// Per-child values read on the calling thread. The Vector3 and Quaternion fields are structs,
    /// so later changes to the transforms do not reach the worker.
    /// </summary>
    private class ThreadedChildData
    {
        public StaticMeshData meshData;
        public int parentBoneIndex;
        public Vector3 localScale;
        public Vector3 parentLocalPosition;
        public Quaternion parentLocalRotation;
        public Rect uvRect;
    }

    public class MeshConstructionData
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uvs;
        public int[] triangles;
        public BoneWeight[] boneWeights;
        public Matrix4x4[] bindPoses;

        /// <summary>
        /// Vertices are assigned before triangles, so the triangle indices refer to vertices that
        /// already exist on the mesh.
        /// </summary>
        public Mesh CreateMesh()
        {
            Mesh m = new Mesh();
            m.vertices = vertices;
            m.normals = normals;
            m.uv = uvs;
            m.triangles = triangles;
            m.boneWeights = boneWeights;
            m.bindposes = bindPoses;
            m.RecalculateBounds();
            return m;
        }
    }

    /// <summary>
    /// Everything the worker needs, passed as the single object argument of Thread.Start.
    /// </summary>
    private class ThreadedDataContainer
    {
        public StaticMeshData parentMeshData;
        public BoneWeight[] boneWeights;
        public Matrix4x4[] bindPoses;
        public Rect baseObjectUVRect;
        public List<ThreadedChildData> children;
        /// <summary>
        /// Invoked at the end of the worker method, so it runs on the worker thread, not on the
        /// thread that called ThreadedCombineChildren.
        /// </summary>
        public Action<MeshConstructionData> finishedCallback;
    }

    #endregion

    public static void ThreadedCombineChildren(GameObject baseObject, Rect baseObjectUVRect,
                                               IEnumerable<SkinnedMeshCombinerData> children,
                                               Action<MeshConstructionData> finishedCallback)
    {
        // Uses the first SkinnedMeshRenderer found on the base object or its descendants. Its
        // bones order defines the bone indices that are used to index bindposes.
        var skinnedMesh = baseObject.GetComponentInChildren<SkinnedMeshRenderer>();
        var mesh = skinnedMesh.sharedMesh;
        var meshData = new ThreadedDataContainer();
        meshData.parentMeshData = StaticMeshData.CreateFromMesh(mesh);
        meshData.boneWeights = mesh.boneWeights;
        meshData.bindPoses = mesh.bindposes;
        meshData.baseObjectUVRect = baseObjectUVRect;
        meshData.finishedCallback = finishedCallback;
        meshData.children = new List<ThreadedChildData>();

        List<Transform> bones = skinnedMesh.bones.ToList();
        // Skips any child that has no object, no MeshFilter, no mesh, or no node that resolves to
        // a bone. Here the skip is silent, while CombineChildren logs each of these cases.
        foreach (var child in children)
        {
            if (child.childObject == null)
            {
                continue;
            }

            var meshFilter = child.childObject.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                continue;
            }

            var childMesh = meshFilter.sharedMesh;
            if (childMesh == null)
            {
                continue;
            }

            int boneIndex = GetParentBoneFromList(bones, child.parentNode);
            if (boneIndex == -1)
            {
                continue;
            }

            var childData = new ThreadedChildData();
            // Scale is taken from the child itself, but rotation and position are taken from the
            // parent node, which matches the arguments TransformVertex and TransformNormal take.
            childData.localScale = child.childObject.transform.localScale;
            childData.parentLocalPosition = child.parentNode.transform.localPosition;
            childData.parentLocalRotation = child.parentNode.transform.localRotation;
            childData.parentBoneIndex = boneIndex;
            childData.meshData = StaticMeshData.CreateFromMesh(childMesh);
            childData.uvRect = child.uvRect;

            meshData.children.Add(childData);
        }

        // All Unity reads are finished at this point, and the worker only touches meshData.
        Thread t = new Thread(ThreadedCombineChildrenWorker);
        t.Start(meshData);
    }

    private static void ThreadedCombineChildrenWorker(object data)
    {
        ThreadedDataContainer meshData = data as ThreadedDataContainer;
        if (meshData == null)
        {
            throw new ArgumentException("data != ThreadedDataContainer (or null)");
        }

        List<Vector3> vertList = new List<Vector3>();
        List<Vector3> normalList = new List<Vector3>();
        List<Vector2> uvList = new List<Vector2>();
        List<int> indexList = new List<int>();
        List<BoneWeight> bwList = new List<BoneWeight>();
        // Parent data goes first, so parent triangle indices stay valid as they are and child
        // vertices start after them.
        vertList.AddRange(meshData.parentMeshData.vertices);
        normalList.AddRange(meshData.parentMeshData.normals);
        uvList.AddRange(meshData.parentMeshData.uvs.Select(x => TransformUvs(x, meshData.baseObjectUVRect)));
        indexList.AddRange(meshData.parentMeshData.triangles);
        bwList.AddRange(meshData.boneWeights);

        foreach (var child in meshData.children)
        {
            // The inverse bind pose takes a point from the bone's space into the mesh's bind
            // space, so after skinning the child follows that bone.
            var bindPose = meshData.bindPoses[child.parentBoneIndex];
            var vertTransformMatrix = bindPose.inverse;
            // Example: with a parent of 100 vertices, a child triangle (0,1,2) is added as
            // (100,101,102).
            int triangleOffset = vertList.Count;
            vertList.AddRange(child.meshData.vertices.Select(x => TransformVertex(x, child.localScale, child.parentLocalRotation, child.parentLocalPosition, vertTransformMatrix)));
            normalList.AddRange(child.meshData.normals.Select(x => TransformNormal(x, child.localScale, child.parentLocalRotation, vertTransformMatrix)));
            uvList.AddRange(child.meshData.uvs.Select(x => TransformUvs(x, child.uvRect)));
            // Adding one weight per child vertex keeps boneWeights the same length as vertices.
            // Each vertex is bound wholly to one bone, so the child moves rigidly with it.
            for (int i = 0; i < child.meshData.vertices.Length; i++)
            {
                bwList.Add(new BoneWeight()
                                {
                                    boneIndex0 = child.parentBoneIndex,
                                    weight0 = 1f
                                });
            }

            // account for mesh that have been flipped from negative scaling
            // invert the triangles by swapping 2 verts in the triangle
            bool shouldFlip = Util.ToFloatArray(child.localScale).Where(x => x < 0).Count() % 2 == 1;

            // Example: a scale of (-1,1,1) has one negative axis, so triangle (0,1,2) becomes
            // (0,2,1). A scale of (-1,-1,1) has two negative axes and is left as it is.
            if (shouldFlip)
            {
                for (int i = 0; i < child.meshData.triangles.Length; i += 3)
                {
                    int tmp = child.meshData.triangles[i + 1];
                    child.meshData.triangles[i + 1] = child.meshData.triangles[i + 2];
                    child.meshData.triangles[i + 2] = tmp;
                }
            }

            indexList.AddRange(child.meshData.triangles.Select(x => x + triangleOffset));
        }

        MeshConstructionData constructionData = new MeshConstructionData()
                                                    {
                                                        vertices = vertList.ToArray(),
                                                        uvs = uvList.ToArray(),
                                                        normals = normalList.ToArray(),
                                                        triangles = indexList.ToArray(),
                                                        boneWeights = bwList.ToArray(),
                                                        bindPoses = meshData.bindPoses
                                                    };

        meshData.finishedCallback(constructionData);
    }

    /// <summary>
    /// Maps a 0..1 UV into a sub-rectangle: (0.5, 0.25) with x=0.5, y=0, width=0.5, height=0.5
    /// becomes (0.75, 0.125). A rect of (0,0,1,1) leaves UVs unchanged.
    /// </summary>
    private static Vector2 TransformUvs(Vector2 inputUv, Rect transformAtlasRect)
    {
        return new Vector2(inputUv.x * transformAtlasRect.width + transformAtlasRect.x,
                           inputUv.y * transformAtlasRect.height + transformAtlasRect.y);
    }

    /// <summary>
    /// Order matters: scale in the child's own axes, then rotate and offset by the parent node's
    /// local transform, then apply the inverse bind pose.
    /// </summary>
    private static Vector3 TransformVertex(Vector3 vert, Vector3 localScale, Quaternion parentRotation, Vector3 parentOffset, Matrix4x4 vertTransformMatrix)
    {
        vert.Scale(localScale);
        vert = parentRotation*vert;
        vert += parentOffset;
        vert = vertTransformMatrix.MultiplyPoint(vert);
        return vert;
    }

    /// <summary>
    /// Normalized after scaling, so non-uniform scale can turn the normal but it enters the
    /// rotation at unit length. MultiplyVector ignores the translation part of the matrix.
    /// </summary>
    private static Vector3 TransformNormal(Vector3 normal, Vector3 localScale, Quaternion parentRotation, Matrix4x4 vertTransformMatrix)
    {
        normal.Scale(localScale);
        normal.Normalize();
        normal = parentRotation*normal;
        normal = vertTransformMatrix.MultiplyVector(normal);
        return normal;
    }

    /// <summary>
    /// Runs entirely on the calling thread. children is enumerated by Count, by ElementAt on each
    /// pass and by the final loop, so a lazy query is re-evaluated each time.
    /// </summary>
    public static void CombineChildren(GameObject baseObject, Rect baseObjectUVRect,
                                       IEnumerable<SkinnedMeshCombinerData> children)
    {
        var skinnedMesh = baseObject.GetComponentInChildren<SkinnedMeshRenderer>();
        var mesh = skinnedMesh.sharedMesh;

        List<Vector3> vertList = mesh.vertices.ToList();
        List<Vector3> normalList = mesh.normals.ToList();
        List<Vector2> uvList = mesh.uv.Select(x => TransformUvs(x, baseObjectUVRect)).ToList();
        List<int> indexList = mesh.triangles.ToList();
        List<BoneWeight> bwList = mesh.boneWeights.ToList();
        var bindPoses = mesh.bindposes;
        List<Transform> bones = skinnedMesh.bones.ToList();

        // want to merge:
        // vertices
        // triangles
        // normal vector
        // deal with bones and blend weights
        // want to correct UVs
        //  - should take full UV range and apply to existing "sub uv range" of each child
        for (int i = 0; i < children.Count(); i++)
        {
            var child = children.ElementAt(i);
            if (child.childObject == null)
            {
                Debug.Log("Null child?");
                continue;
            }

            var meshFilter = child.childObject.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                Debug.LogWarning("no mesh filter?", child.childObject);
                continue;
            }

            var childMesh = meshFilter.sharedMesh;
            if (childMesh == null)
            {
                Debug.LogWarning("no mesh?", child.childObject);
                continue;
            }

            int boneIndex = GetParentBoneFromList(bones, child.parentNode);
            if (boneIndex == -1)
            {
                Debug.LogWarning("not in the bone list?", child.childObject);
                continue;
            }

            // Vertex count before this child is appended; every child triangle index is shifted by
            // it.
            int offset = vertList.Count;
            var bindPose = bindPoses[boneIndex];
            var vertTransformMatrix = bindPose.inverse;
            vertList.AddRange(childMesh.vertices.Select(x => TransformVertex(x, child.childObject.transform.localScale, child.parentNode.transform.localRotation, child.parentNode.transform.localPosition, vertTransformMatrix)));
            normalList.AddRange(childMesh.normals.Select(x => TransformNormal(x, child.childObject.transform.localScale, child.parentNode.transform.localRotation, vertTransformMatrix)));
            uvList.AddRange(childMesh.uv.Select(x => TransformUvs(x, child.uvRect)));
            // Uses vertexCount so that bone weights match the number of vertices appended for this
            // child.
            for (int j = 0; j < childMesh.vertexCount; j++)
            {
                bwList.Add(new BoneWeight()
                               {
                                   boneIndex0 = boneIndex,
                                   weight0 = 1.0f
                               });
            }
            int[] childTriangles = childMesh.triangles;

            // account for mesh that have been flipped from negative scaling
            // invert the triangles by swapping 2 verts in the triangle
            bool shouldFlip = Util.ToFloatArray(child.childObject.transform.localScale).Where(x => x < 0).Count() % 2 == 1;

            if (shouldFlip)
            {
                for (int j = 0; j < childTriangles.Length; j += 3)
                {
                    int tmp = childTriangles[j + 1];
                    childTriangles[j + 1] = childTriangles[j + 2];
                    childTriangles[j + 2] = tmp;
                }
            }

            indexList.AddRange(childTriangles.Select(x => x + offset));
        }

        // Vertices are assigned first, so the later triangle indices and bone weights line up with
        // existing vertices.
        Mesh combinedMesh = new Mesh();
        combinedMesh.vertices = vertList.ToArray();
        combinedMesh.normals = normalList.ToArray();
        combinedMesh.uv = uvList.ToArray();
        combinedMesh.boneWeights = bwList.ToArray();
        combinedMesh.triangles = indexList.ToArray();
        combinedMesh.bindposes = bindPoses;
        combinedMesh.RecalculateBounds();

        // The renderer now points at the new mesh, and the mesh object it held before is not
        // modified.
        skinnedMesh.sharedMesh = combinedMesh;

        // Deactivates every child whose object is set, including children skipped above for a
        // missing mesh or bone.
        foreach (var child in children)
        {
            if (child.childObject == null)
            {
                continue;
            }
            child.childObject.SetActive(false);
        }
    }

    /// <summary>
    /// Walks up from parent until it finds a transform in bones. For example, a node two levels
    /// below bone 5 returns 5, and reaching the root with no match returns -1.
    /// </summary>
    private static int GetParentBoneFromList(List<Transform> bones, Transform parent)
    {
        if (parent == null)
        {
            return -1;
        }
        int ret = bones.FindIndex(x => x == parent);

        if (ret == -1)
        {
            return GetParentBoneFromList(bones, parent.parent);
        }

        return ret;
    }
}
