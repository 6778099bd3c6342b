/*
 * Counts events per member of enum T and reports per-second rates for the counters that changed
 * since the last report. The constructor makes one counter for each enum value, and Add increments
 * the counter for a code. Each report moves a counter's baseline forward, so the next report shows
 * only newer events.
 */
namespace Photon.MmoDemo.Client
{
    using System.Linq;
    using System.Collections.Generic;
    using System.Text;

    using ExitGames.Client.Photon;
    using ExitGames.Client.Photon.LoadBalancing;

    public class EventCounter<T, K>
    {
        private readonly Dictionary<K, Counter> counters = new Dictionary<K, Counter>();

        public EventCounter()
        {
            var codes = System.Enum.GetValues(typeof(T));
            foreach (var e in codes)
            {
                string name = System.Enum.GetName(typeof(T), e);
                // K must accept an unboxing cast of T's boxed values, such as T itself. If two
                // enum names share one value, the duplicate key throws here.
                counters.Add((K)e, new Counter(name));
            }
        }

        public void Add(K code)
        {
            // A code not present in T throws KeyNotFoundException.
            this.counters[code].Inc();
        }

        public string ReportDeltasForIntervalSec(float sec)
        {
            var sb = new StringBuilder();
            // Lines are sorted by lifetime count, highest first, not by this interval's delta.
            foreach (var kv in this.counters.OrderByDescending(p => p.Value.Value))
            {
                var counter = kv.Value;
                if (!counter.IsChanged)
                {
                    continue;
                }

                sb.Append(counter.Name);
                sb.Append("\t");

                // For example, 30 new events with sec 2 gives 15; the int is divided by a float,
                // so fractions are kept.
                var eventsPerSecond = counter.MarkDelta() / sec;

                sb.AppendLine(eventsPerSecond.ToString());
            }

            return sb.ToString();
        }

        private class Counter
        {
            public readonly string Name;
            private int lastValue;

            public Counter(string name)
            {
                this.Name = name;
                this.Value = 0;
                this.lastValue = 0;
            }

            public int Value { get; private set; }

            public int MarkDelta()
            {
                int delta = this.Value - this.lastValue;
                this.lastValue = this.Value;
                return delta;
            }

            public bool IsChanged
            {
                get { return this.Value != this.lastValue; }
            }

            public void Inc()
            {
                this.Value++;
            }
        }
    }
}
