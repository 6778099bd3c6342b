/*
 * An Item whose IsMine property always returns false; construction passes straight through to the
 * Item base.
 */
using Photon.MmoDemo.Common;


namespace Photon.MmoDemo.Client
{
    public class ForeignItem : Item
    {
        public ForeignItem(int id, byte type, Game game)
            : base(id, type, game)
        {
        }

        public override bool IsMine
        {
            get { return false; }
        }
    }
}
