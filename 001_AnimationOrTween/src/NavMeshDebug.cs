/*
 * Builds a visible copy of a Detour nav mesh for debugging. Each detail triangle of every polygon
 * that is not an off-mesh link, in each tile slot with a header, becomes its own child GameObject
 * with a randomly colored unlit material. An AgentDebug for the given agent is then added to the
 * parent.
 */
using System;
using UnityEngine;
using Detour;
using Detour.DetourCrowd;

public class NavMeshDebug : MonoBehaviour
{
    private Mesh mesh;

    private class NavPoly
    {
        /// <summary>
        /// Create copies verts into the mesh, so the three vertices must be filled before it is
        /// called.
        /// </summary>
        public Mesh mesh = new Mesh();
        public Vector3[] verts = new Vector3[3];

        public void Create(GameObject parent)
        {
            mesh.vertices = verts;
            mesh.triangles = new int[] {0, 1, 2};
            mesh.name = "X";

            var go = new GameObject();
            go.name = mesh.name;
            var mf = go.AddComponent<MeshFilter>();
            mf.mesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            var mat = new Material(Shader.Find("Unlit/Masked Colored"));
            mat.color = GetRandomColor();
            mr.material = mat;
            go.transform.parent = parent.transform;
        }
    }

    private static System.Random random = new System.Random();

    public static Color GetRandomColor()
    {
        // Next(6) returns 0 to 5, so the default branch is never reached.
        switch (random.Next(6))
        {
            case 0:
                return Color.blue;
            case 1:
                return Color.cyan;
            case 2:
                return Color.green;
            case 3:
                return Color.magenta;
            case 4:
                return Color.red;
            case 5:
                return Color.yellow;
            default:
                return Color.yellow;
        }
    }

    public static void InitWithNavMesh(GameObject parent, dtNavMesh navMesh, dtCrowdAgent agent)
    {
        Debug.Log("max tiles: " + navMesh.getMaxTiles());
        // Walks every tile slot up to the maximum count; the header check decides which slots hold
        // data.
        for (int t = 0; t < navMesh.getMaxTiles(); t++)
        {
            dtMeshTile tile = navMesh.getTile(t);
            if (tile.header == null)
            {
                continue;
            }
            dtMeshHeader header = tile.header;
            for (int i = 0; i < header.polyCount; ++i)
            {
                dtPoly p = tile.polys[i];
                if (p.getType() == 1)  // Skip off-mesh links.
                {
                    continue;
                }
                dtPolyDetail pd = tile.detailMeshes[i];
                for (int j = 0; j < pd.triCount; ++j)
                {
                    NavPoly poly = GetNavPoly(tile, p, pd, j);
                    poly.Create(parent);
                }
            }
        }

        AgentDebug agentDebug = parent.AddComponent<AgentDebug>();
        agentDebug.Init(agent);
    }

    private static NavPoly GetNavPoly(dtMeshTile tile, dtPoly poly, dtPolyDetail polyDetail, int index)
    {
        NavPoly navPoly = new NavPoly();
        // Each detail triangle takes four entries in detailTris, and only the first three are read
        // as vertex indices. With triBase 10 and index 2, the triangle starts at entry 48.
        int t = (int)(((long)polyDetail.triBase + index) * 4);
        for (int k = 0; k < 3; ++k)
        {
            // Indices below vertCount select the polygon's own vertices in tile.verts, and higher
            // ones select detail vertices from vertBase. For example, with vertCount 4, index 6
            // and vertBase 20, the code reads detail vertex 22, which is floats 66 to 68.
            if (tile.detailTris[t + k] < poly.vertCount)
            {
                int v = poly.verts[tile.detailTris[t + k]] * 3;
                navPoly.verts[k].x = tile.verts[v + 0];
                navPoly.verts[k].y = tile.verts[v + 1];
                navPoly.verts[k].z = tile.verts[v + 2];
            }
            else
            {
                int v = ((int)polyDetail.vertBase + tile.detailTris[t + k] - poly.vertCount) * 3;
                navPoly.verts[k].x = tile.detailVerts[v + 0];
                navPoly.verts[k].y = tile.detailVerts[v + 1];
                navPoly.verts[k].z = tile.detailVerts[v + 2];
            }
        }
        return navPoly;
    }
}
