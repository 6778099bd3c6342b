using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A pack the player can buy with premium or soft currency, and the items it grants.
    /// </summary>
    [Serializable]
    public sealed class PremiumPackDefinition : IDefinition
    {
        public PremiumPackDefinition()
        {
            Name = "";
            Items = new List<PremiumItem>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public int PremiumCurrencyCost { get; set; }

        public int SoftCurrencyCost { get; set; }

        public List<PremiumItem> Items { get; set; }
    }
}
