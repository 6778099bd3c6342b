/*
 * Serializable base for action effects, holding a model id, a duration of 2000 and a proc rate of
 * 1 by default.
 */
using Photon.MmoDemo.Common;
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class ActionEffect
    {
        public int ModelGuid;
        public int Duration = 2000;
        public float ProcRate = 1f;
    }
}
