/*
 * Action effect holding a single gold drop modifier, which starts at 0.
 */
namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public class GoldDropModifierDef : ActionEffect
    {
        public float GoldDropModifier = 0;

        public GoldDropModifierDef() { }
    }
}
