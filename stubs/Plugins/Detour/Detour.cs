// Stand-in for Detour, the navigation-mesh library (a C# port of Recast/Detour): the ground is one flat,
// endless plane at height GroundHeight. Nav-mesh data is accepted but not read; queries answer with
// the nearest point on that plane.
using System;
using System.IO;

namespace Detour
{
    /// <summary>A polygon reference; 0 means none. The stand-in's plane is polygon 1.</summary>
    public enum dtPolyRef : uint
    {
    }

    /// <summary>A position or extent.</summary>
    public struct dtVector3
    {
        public float x;
        public float y;
        public float z;

        public dtVector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>The status bits of a query (success or failure).</summary>
    public struct dtStatus
    {
        internal const uint DT_FAILURE = 1u << 31;
        internal const uint DT_SUCCESS = 1u << 30;

        private readonly uint value;

        internal dtStatus(uint value)
        {
            this.value = value;
        }

        internal static dtStatus Success { get { return new dtStatus(DT_SUCCESS); } }

        public static bool dtStatusSucceed(dtStatus status)
        {
            return (status.value & DT_SUCCESS) != 0;
        }

        public static bool dtStatusFailed(dtStatus status)
        {
            return (status.value & DT_FAILURE) != 0;
        }

        public static explicit operator uint(dtStatus status)
        {
            return status.value;
        }
    }

    /// <summary>Polygon filter; the plane has no areas to filter.</summary>
    public class dtQueryFilter
    {
    }

    /// <summary>The nav mesh. The stand-in has no tiles: the plane needs none.</summary>
    public class dtNavMesh
    {
        /// <summary>Accepts the serialized mesh without reading it.</summary>
        public dtStatus init(MemoryStream data, int flags)
        {
            return dtStatus.Success;
        }

        public int getMaxTiles()
        {
            return 0;
        }

        public dtMeshTile getTile(int index)
        {
            return new dtMeshTile();
        }
    }

    public class dtMeshHeader
    {
        public int polyCount;
    }

    public class dtPoly
    {
        public ushort[] verts = new ushort[0];
        public byte vertCount;

        /// <summary>0 for a ground polygon, 1 for an off-mesh link.</summary>
        public int getType()
        {
            return 0;
        }
    }

    public class dtPolyDetail
    {
        public uint vertBase;
        public uint triBase;
        public byte vertCount;
        public byte triCount;
    }

    /// <summary>A tile; an unused slot has a null header.</summary>
    public class dtMeshTile
    {
        public dtMeshHeader header;
        public dtPoly[] polys = new dtPoly[0];
        public dtPolyDetail[] detailMeshes = new dtPolyDetail[0];
        public float[] verts = new float[0];
        public float[] detailVerts = new float[0];
        public byte[] detailTris = new byte[0];
    }

    /// <summary>Queries on the flat plane.</summary>
    public class dtNavMeshQuery
    {
        public const float GroundHeight = 0f;
        internal const dtPolyRef GroundPoly = (dtPolyRef)1;

        /// <summary>The point on the plane below or above center; always found.</summary>
        public dtStatus findNearestPoly(dtVector3 center, dtVector3 extents, dtQueryFilter filter, ref dtPolyRef nearestRef, ref dtVector3 nearestPt)
        {
            nearestRef = GroundPoly;
            nearestPt = OnGround(center);
            return dtStatus.Success;
        }

        /// <summary>Both ends lie on the one plane polygon, so the path is that polygon.</summary>
        public dtStatus findPath(dtPolyRef startRef, dtPolyRef endRef, float[] startPos, float[] endPos, dtQueryFilter filter, dtPolyRef[] path, ref int pathCount, int maxPath)
        {
            pathCount = 0;
            if (startRef == 0 || endRef == 0 || maxPath < 1)
            {
                return new dtStatus(dtStatus.DT_FAILURE);
            }
            path[0] = startRef;
            pathCount = 1;
            return dtStatus.Success;
        }

        internal static dtVector3 OnGround(dtVector3 point)
        {
            return new dtVector3(point.x, GroundHeight, point.z);
        }
    }
}
