/*
 * Entity data for a carriable item, identified by its carriable definition id, which starts at
 * zero.
 */
namespace Photon.MmoDemo.Common
{
    public class CarriableItemData : EntityData
    {
        public CarriableItemData() : base()
        {
            CarriableDefinitionId = 0;
        }

        public int CarriableDefinitionId { get; set; }
    }
}
