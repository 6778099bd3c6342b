using System;
using System.Collections.Generic;

/// <summary>
/// A temporary navigation obstacle (a door, a gate) as the server describes it: a mesh that
/// blocks the crowd while active.
/// </summary>
public sealed class TempObstacleData
{
    /// <summary>
    /// The keys of the server's obstacle data, numbered like the party member data.
    /// </summary>
    private enum HashKeyCode
    {
        Id,
        Active,
        Vertices,
        Triangles,
    }

    public int Id { get; set; }

    public bool Active { get; set; }

    /// <summary>
    /// x, y, z of each vertex in turn.
    /// </summary>
    public float[] Vertices { get; set; }

    /// <summary>
    /// Three vertex indices per triangle.
    /// </summary>
    public int[] Triangles { get; set; }

    /// <summary>
    /// Takes the values the data holds; keys it lacks leave their member as it was.
    /// </summary>
    public void FromHashtable(Dictionary<object, object> properties)
    {
        foreach (KeyValuePair<object, object> entry in properties)
        {
            switch ((HashKeyCode)Convert.ToInt32(entry.Key))
            {
                case HashKeyCode.Id:
                    this.Id = Convert.ToInt32(entry.Value);
                    break;
                case HashKeyCode.Active:
                    this.Active = (bool)entry.Value;
                    break;
                case HashKeyCode.Vertices:
                    this.Vertices = (float[])entry.Value;
                    break;
                case HashKeyCode.Triangles:
                    this.Triangles = (int[])entry.Value;
                    break;
            }
        }
    }
}
