namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Keys of an NPC's AI parameters.
    /// </summary>
    public enum AIParameter
    {
        MaxIdleWanderRange,
        MinIdleWait,
        MaxIdleWait
    }
}
