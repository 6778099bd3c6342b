/*
 * Plain record of one scheduled event: its id, UTC start and end, the next event's id and its
 * definition.
 */
using System;

namespace Photon.MmoDemo.Common
{
    public class EventScheduleData
    {
        public string Id;
        public DateTime StartDateUTC;
        public DateTime EndDateUTC;
        public string NextEventId;
        public EventDefinition EventDef;
    }
}
