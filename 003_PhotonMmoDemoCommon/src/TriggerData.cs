namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The base of the data that a trigger in a level carries.
    /// </summary>
    public abstract class TriggerData
    {
        protected TriggerData()
        {
        }
    }
}
