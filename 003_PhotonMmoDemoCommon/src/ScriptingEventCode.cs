/*
 * Byte-sized scripting event codes; NullEvent is 0, so it is the enum's default value.
 */
namespace Photon.MmoDemo.Common
{
    public enum ScriptingEventCode : byte
    {
        NullEvent = 0,
        NpcKilled = 1,
        NpcSpokenTo = 2,
        ItemDied = 3,
        ItemLooted = 4,
        ItemReturned = 5,
        WorldGoalUpdated = 6,
        WorldGoalCompleted = 7,
    }
}
