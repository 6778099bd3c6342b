using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    public class DestructibleDefinition : IDefinition, ILocalizedDefinition
    {
        public DestructibleDefinition()
        {
            Id = 0;
            Name = "";
            DisplayName = "";
            // Defaults to one on every axis so an unset definition keeps the model's own size.
            Scale = new SerializableVector3(1, 1, 1);
            HitPointsDeckPowerMultipier = 0;
            // Starts as an empty list rather than null, so entries can be added without a null
            // check.
            LootTableIds = new List<int>();
            ModelGuid = 0;
            AudioSet = 0;
            OnHitModelId = 0;
            XPAwarded = 0;
        }

        //  IDefinition
        public int Id { get; set; }
        public string Name { get; set; }

        //  ILocalizedDefinition
        public string DisplayName { get; set; }

        //  DestructibleDefinition
        public SerializableVector3 Scale { get; set; }
        /// <summary>
        /// A public field, unlike its neighbours; zero by default.
        /// </summary>
        public float HitPointsDeckPowerMultipier;
        public List<int> LootTableIds { get; set; }

        /// <summary>
        /// The scene model to load.
        /// </summary>
        public int ModelGuid { get; set; }

        /// <summary>
        /// The audio set to use (contains sounds like destruction, on hit, etc.)
        /// </summary>
        public int AudioSet { get; set; }
        /// <summary>
        /// To be spawned when this destructible is hit
        /// </summary>
        public int OnHitModelId { get; set; }
        public int XPAwarded { get; set; }
    }
}
