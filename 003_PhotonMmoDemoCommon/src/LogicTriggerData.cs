/*
 * Trigger data listing target ids, with Party and Once flags that start false and an empty target
 * list.
 */
using System.Collections.Generic;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Common
{
    public class LogicTriggerData : TriggerData
    {
        public LogicTriggerData()
        {
            TargetIds = new List<int>();
            Party = false;
            Once = false;
        }
        public List<int> TargetIds { get; set; }
        public bool Party { get; set; }
        public bool Once { get; set; }
    }

}
