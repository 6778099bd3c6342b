/*
 * Declares StunDef, a serializable ActionEffect that adds no fields of its own.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class StunDef : ActionEffect
    {
    }
}
