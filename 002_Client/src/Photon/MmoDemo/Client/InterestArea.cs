namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// One of the client's interest areas (cameras) on the server: the region around the item it
    /// is attached to in which the client sees other items.
    /// </summary>
    public class InterestArea
    {
        public InterestArea(byte id)
        {
            this.Id = id;
        }

        public byte Id { get; private set; }

        /// <summary>
        /// The item the area follows, as the InterestAreaAttached reply named it; null when
        /// detached.
        /// </summary>
        public int? AttachedItemId { get; set; }

        public byte AttachedItemType { get; set; }

        public float ViewDistanceEnter { get; private set; }

        public float ViewDistanceExit { get; private set; }

        /// <summary>
        /// Items come into view within enter and leave it beyond exit (the same distance on every
        /// axis); the server is told at once.
        /// </summary>
        public void SetViewDistance(float enter, float exit)
        {
            this.ViewDistanceEnter = enter;
            this.ViewDistanceExit = exit;
            Operations.SetViewDistance(new[] { enter, enter, enter }, new[] { exit, exit, exit });
        }
    }
}
