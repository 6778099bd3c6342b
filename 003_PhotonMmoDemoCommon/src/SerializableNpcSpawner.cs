using System.Collections.Generic;
using System.Linq;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Data about an NPC that should be spawned.
    /// </summary>
    public class SerializableNpcSpawner : EntityData
    {
        /// <summary>
        /// The number of NPCs of this type to spawn.
        /// </summary>
        public int SpawnCount { get; set; }

        /// <summary>
        /// Gets or sets the NPC definition id. If null, a random NPC will be picked.
        /// </summary>
        /// <value>The NPC definition id.</value>
        public int? NpcDefinitionId { get; set; }

        /// <summary>
        /// Gets or sets the offset to apply to the level of all spawned NPCs.
        /// </summary>
        /// <value>The NPC level offset.</value>
        public int NpcLevelOffset { get; set; }

        /// <summary>
        /// Gets or sets the NPC level variance.
        /// </summary>
        /// <value>The NPC level variance.</value>
        public int NpcLevelVariance { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the NPC should respawn after it is killed.
        /// </summary>
        /// <value><c>true</c> if the NPC should respawn; otherwise, <c>false</c>.</value>
        public bool ShouldRespawn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the NPC should spawn with a transition.
        /// </summary>
        /// <value><c>true</c> if the NPC should spawn with a transition; otherwise, <c>false</c>.</value>
        public bool SpawnWithTransition { get; set; }

        /// <summary>
        /// When the NPC is respawning, gets or sets the minimum time in seconds to wait before respawning.
        /// </summary>
        /// <value>The minimum time to respawn in seconds.</value>
        public float MinRespawnTime { get; set; }

        /// <summary>
        /// When the NPC is respawning, gets or sets the maximum time in seconds to wait before respawning.
        /// </summary>
        /// <value>The maximum time to respawn in seconds.</value>
        public float MaxRespawnTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SerializableNpcSpawner"/> should spawn its NPCs
        /// automatically when it is started.
        /// </summary>
        /// <value><c>true</c> if the <see cref="SerializableNpcSpawner"/> should spawn its NPCs automatically when it
        /// is started; otherwise, <c>false</c>.</value>
        public bool SpawnAutomatically { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SerializableNpcSpawner"/> should spawn all of its
        /// NPCs automatically when it is started.
        /// <remarks>
        /// If this is <c>false</c>, a random number of NPCs between 1 and <see cref="SpawnCount"/> will be created
        /// initially, and the spawn rate will be used to spawn the remaining ones. If this is <c>true</c>, the value
        /// of <see cref="SpawnAllOverTimeSeconds"/> will be used to space out the initial spawn.
        /// </remarks>
        /// </summary>
        /// <value><c>true</c> if the <see cref="SerializableNpcSpawner"/> should spawn all of its NPCs automatically
        /// when it is started; otherwise, <c>false</c>.</value>
        public bool SpawnAllInitially { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the spawned NPC should be forced to attack the first player it sees.
        /// </summary>
        /// <value><c>true</c> if the spawned NPC should be forced to go on the attack; otherwise, <c>false</c>.</value>
        public bool ForceAggro { get; set; }

        /// <summary>
        /// Gets or sets the number of seconds to space out initial spawn over, if
        /// <see cref="SpawnAllInitially"/> is <c>true</c>. Defaults to 1 in the constructor.
        /// </summary>
        /// <value>The spawn all over time seconds.</value>
        public float SpawnAllOverTimeSeconds { get; set; }

        /// <summary>
        /// Gets or sets the way in which successive spawn locations are chosen.
        /// </summary>
        /// <value>The area selection strategy.</value>
        public AreaSelectionStrategy AreaSelectionStrategy { get; set; }

        /// <summary>
        /// Controls whether the area selection strategy is applied on a per spawner or per invocation basis.
        /// </summary>
        /// <value>The area selection scheme.</value>
        public AreaSelectionScheme AreaSelectionScheme { get; set; }

        /// <summary>
        /// Gets or sets the tags which identify the areas in which this <see cref="SerializableNpcSpawner"/> should
        /// look for valid spawn points.
        /// </summary>
        /// <value>The tags.</value>
        public List<string> Tags { get; set; }

        /// <summary>
        /// Gets or sets the tags which, if matched by an area, cause it to be excluded from consideration as a
        /// candidate spawn location.
        /// </summary>
        /// <value>The exclusion tags.</value>
        public List<string> ExclusionTags { get; set; }

        /// <summary>
        /// Gets or sets the configured <see cref="NpcSpawnArea"/>s. This should be a concrete <see cref="List{T}"/>
        /// of instances.
        /// </summary>
        /// <value>The configured spawn areas.</value>
        public List<NpcSpawnArea> SpawnAreas { get; set; }

        /// <summary>
        /// Determines whether this instance should serialize <see cref="NpcDefinitionId"/>, which is omitted from
        /// serialization when it is <c>null</c>.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the <see cref="NpcDefinitionId"/> should be serialized; otherwise, <c>false</c>.
        /// </returns>
        public bool ShouldSerializeNpcDefinitionId()
        {
            // Returning false here makes a serializer that honours the ShouldSerialize convention
            // drop the member, so a null id is omitted rather than written out as an explicit
            // null.
            return NpcDefinitionId.HasValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializableNpcSpawner"/> class.
        /// </summary>
        public SerializableNpcSpawner()
        {
            // Starts at one so a spawner built without further setup still produces a single NPC
            // instead of none.
            SpawnCount = 1;

            // The scheme defaults to per-unit, so the selection strategy is applied for each
            // spawned NPC unless a caller changes it.
            AreaSelectionScheme = AreaSelectionScheme.PerUnit;

            // All three collections start empty rather than null, so code reading a freshly built
            // spawner can enumerate them without a null check; a deserializer may still replace
            // them with its own instances.
            Tags = new List<string>();
            ExclusionTags = new List<string>();
            SpawnAreas = new List<NpcSpawnArea>();

            // By default the spawner starts on its own and spawns its whole count at once,
            // spreading that first batch over the interval set below.
            SpawnAutomatically = true;
            SpawnAllInitially = true;
            // One second is the default window for the initial spawn; with SpawnAllInitially false
            // this value is not the one that paces spawning.
            SpawnAllOverTimeSeconds = 1;

            // Set explicitly to false even though that is the bool default, keeping every
            // behaviour flag visible in one place.
            ForceAggro = false;
        }
    }
}
