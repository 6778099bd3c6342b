/*
 * NPC spawn area shaped as a circle and described by a float radius.
 */
namespace Photon.MmoDemo.Common
{
    public class CircleNpcSpawnArea : NpcSpawnArea
    {
        public CircleNpcSpawnArea()
            : base()
        {
        }

        public float Radius { get; set; }
    }
}
