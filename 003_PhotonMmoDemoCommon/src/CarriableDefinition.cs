using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Common
{
    public class CarriableDefinition : IDefinition
    {
        private int _id;

        private string _name;

        private int _modelGuid;

        private float _pickupRadius;

        private float _respawnTimeSeconds;


        /// <summary>
        /// Defaults are a pickup radius of 5 and a 30-second respawn. ModelGuid stays 0 until
        /// assigned.
        /// </summary>
        public CarriableDefinition()
        {
            Name = "Unnamed Carriable Definition";
            ModelGuid = 0;
            PickupRadius = 5;
            RespawnTimeSeconds = 30;
        }

        #region IDefinition Implementation

        /// <summary>
        ///   The Id of the definition.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        ///   The internal name of the carriable item.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

        /// <summary>
        ///   The mesh that defines this carriable item.
        /// </summary>
        public int ModelGuid
        {
            get { return _modelGuid; }
            set { _modelGuid = value; }
        }

        /// <summary>
        ///   Dictates how closes an actor needs to be to this item to pick it up.
        /// </summary>
        public float PickupRadius
        {
            get { return _pickupRadius; }
            set { _pickupRadius = value; }
        }

        /// <summary>
        ///   The amount of time in seconds this item needs to respawn after it's taken.
        /// </summary>
        public float RespawnTimeSeconds
        {
            get { return _respawnTimeSeconds; }
            set { _respawnTimeSeconds = value; }
        }

        /// <summary>
        /// Derived on every read and has no setter, so set RespawnTimeSeconds instead. The cast
        /// truncates toward zero: 30 gives 30000, 2.5 gives 2500 and 0.0004 gives 0.
        /// </summary>
        public long RespawnTimeMS
        {
            get { return (long)(RespawnTimeSeconds * 1000f); }
        }
    }
}
