/*
 * Trigger data naming which carriable definition it concerns. The id starts at zero.
 */
namespace Photon.MmoDemo.Common
{
    public class CarryItemTriggerData : TriggerData
    {
        public CarryItemTriggerData()
            : base()
        {
        }

        public int CarriableDefinitionId { get; set; }
    }
}
