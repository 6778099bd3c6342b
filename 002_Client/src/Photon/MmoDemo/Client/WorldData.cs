namespace Photon.MmoDemo.Client
{
    using System.Collections.Generic;
    using System.Text;
    using Photon.MmoDemo.Common;

    /// <summary>
    /// This class wraps the gathering of data for a new world when a world join
    /// is received.
    /// </summary>
    public class WorldData : IDefinition
    {
        /// <summary>
        /// Constructs a data container representing a world from the incoming event parameters.
        /// </summary>
        /// <param name="dict">The incoming dictionary to map to this instance.</param>
        public WorldData(Dictionary<byte, object> dict)
        {
            // Every key below must be present. A missing one throws KeyNotFoundException and a
            // value of another type throws InvalidCastException, so one absent or mistyped
            // parameter fails the whole construction.
            this.BottomRightCorner = (float[])dict[(byte)ParameterCode.WorldBottomRight];
            this.TopLeftCorner = (float[])dict[(byte)ParameterCode.WorldTopLeft];
            this.SpawnPosition = (float[])dict[(byte)ParameterCode.Position];
            this.SpawnRotation = (float[])dict[(byte)ParameterCode.Rotation];
            // The value is unboxed to int first, so it must arrive as a boxed int. A byte or long
            // throws even when in range, and the enum cast itself accepts any int, including ones
            // with no named member.
            this.Type = (WorldType)(int)dict[(byte)ParameterCode.WorldType];
            this.MinExtent = (float[])dict[(byte)ParameterCode.WorldMinExtents];
            this.MaxExtent = (float[])dict[(byte)ParameterCode.WorldMaxExtents];
            this.WorldId = (int)dict[(byte)ParameterCode.WorldId];
            this.EventDifficulty = (EventDifficulty)(int)dict[(byte)ParameterCode.EventDifficulty];
            this.BlockId = (int)dict[(byte) ParameterCode.BlockId];
            this.Affinity = (Affinity) (int) dict[(byte) ParameterCode.StageAffinity];
            this.ExpectedDeckPower = (int) dict[(byte) ParameterCode.ExpectedDeckPower];
        }

        /// <summary>
        /// Gets or sets the bottom right corner of the world space.
        /// </summary>
        public float[] BottomRightCorner { get; set; }

        /// <summary>
        /// Gets or sets the top left corner of the world space.
        /// </summary>
        public float[] TopLeftCorner { get; set; }

        /// <summary>
        /// Gets or sets player spawn position for this world space.
        /// </summary>
        public float[] SpawnPosition { get; set; }

        /// <summary>
        /// Gets or sets player spawn rotation for this world space.
        /// </summary>
        public float[] SpawnRotation { get; set; }

        /// <summary>
        /// Gets or sets the type of world.
        /// </summary>
        public WorldType Type { get; set; }

        /// <summary>
        /// Gets or sets the minimum extent constraint for the world space. 
        /// </summary>
        public float[] MinExtent { get; set; }

        /// <summary>
        /// Gets or sets the maximum extent constraint for the world space.
        /// </summary>
        public float[] MaxExtent { get; set; }

        /// <summary>
        /// Gets or sets the id for this updated world.
        /// </summary>
        public int WorldId { get; set; }

        /// <summary>
        /// Gets or sets the event difficulty for an events world.
        /// </summary>
        public EventDifficulty EventDifficulty { get; set; }

        /// <summary>
        /// Gets or sets the id of the block entered into.
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// Gets or sets the element affinity of the stage.
        /// </summary>
        public Affinity Affinity { get; set; }

        /// <summary>
        /// Gets or sets the expected combat power for the stage.
        /// </summary>
        public int ExpectedDeckPower { get; set; }

        // As a definition (WorldCache): the world's id, and its name.
        public int Id { get { return this.WorldId; } set { this.WorldId = value; } }
        public string Name { get; set; }
      
		#region Overrides

        /// <summary>
        /// Returns a debug text containing information for this object.
        /// </summary>
        /// <returns>Debug text.</returns>
        public override string ToString()
        {
            // These four must be non-null, since GetFloatArrayString reads Length on each array it
            // is given.
            return "World.  Type: " + this.Type + "; SpawnPosition: " + WorldData.GetFloatArrayString(this.SpawnPosition) + "; BottomRightCorner: " + WorldData.GetFloatArrayString(this.BottomRightCorner) + "; TopLeftCorner: " + WorldData.GetFloatArrayString(this.TopLeftCorner);
        }

        #endregion

        /// <summary>
        /// Returns a string for a float array in format "float[ <x>, <y>, ... <n> ]".
        /// Values are formatted with three decimal places.
        /// </summary>
        /// <param name="str">Float array to convert.</param>
        /// <returns>String representation of value.</returns>
        private static string GetFloatArrayString(float[] str)
        {
            var sb = new StringBuilder();
            sb.Append("float[ ");
            // For { 1f, 2.5f } this yields "float[ 1.000, 2.500 ]"; an empty array yields "float[
            // ]".
            for (var i = 0; i < str.Length; i++)
            {
                // The custom format follows the current culture, so the decimal separator may be a
                // comma.
                sb.AppendFormat("{0:0.000}", str[i]);
                // The separator goes between items only, never after the last.
                if (i != str.Length - 1)
                    sb.Append(", ");
            }
            sb.Append(" ]");
            return sb.ToString();
        }
    }
}
