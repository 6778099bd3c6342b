namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// An area in which a spawner places its NPCs; the subclasses give its shape.
    /// </summary>
    public class NpcSpawnArea
    {
        public NpcSpawnArea()
        {
            Origin = SerializableVector3.Zero;
            Rotation = SerializableQuaternion.Identity;
        }

        public SerializableVector3 Origin { get; set; }

        public SerializableQuaternion Rotation { get; set; }

        /// <summary>
        /// The weight of this area when a spawner picks among its areas.
        /// </summary>
        public float ExplicitWeight { get; set; }
    }
}
