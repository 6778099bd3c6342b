/*
 * A spawn area with a rectangle's Width and Height added to the base Origin and Rotation.
 */
namespace Photon.MmoDemo.Common
{
    public class RectangleNpcSpawnArea : NpcSpawnArea
    {
        public RectangleNpcSpawnArea()
            : base()
        {
        }

        public float Width { get; set; }

        public float Height { get; set; }
    }
}
