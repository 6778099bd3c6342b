/*
 * Subtype of TriggerData that adds no members of its own.
 */
namespace Photon.MmoDemo.Common
{
    public class ExitTriggerData : TriggerData
    {
        public ExitTriggerData() { }
    }
}
