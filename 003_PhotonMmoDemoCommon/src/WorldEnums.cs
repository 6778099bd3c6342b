/*
 * Environment and world kinds; Town is 5 in one, 1 in the other.
 */
namespace Photon.MmoDemo.Common
{
    public enum WorldEnvironmentType
    {
        None,
        Grasslands,
        Caves,
        Desert,
        Forest,
        Town,
        Lava,
    }

    public enum WorldType
    {
        Dungeon,
        Town,
    }
}
