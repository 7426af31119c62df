// Stand-in for WMI's process events (System.Management), which Mono lacks: only the members SST calls.
// A watcher on Win32_ProcessStartTrace or Win32_ProcessStopTrace polls System.Diagnostics.Process
// on a background timer while started, and raises EventArrived once for each process that appeared
// (start trace) or went (stop trace) since Start or the last poll, with that process's ProcessName.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class WqlEventQuery
    {
        public string QueryString { get; private set; }

        public WqlEventQuery(string queryOrEventClassName)
        {
            QueryString = queryOrEventClassName;
        }
    }

    public class PropertyData
    {
        public object Value { get; internal set; }
    }

    public class ManagementBaseObject
    {
        public Dictionary<string, PropertyData> Properties { get; } = new Dictionary<string, PropertyData>();
    }

    public class EventArrivedEventArgs : EventArgs
    {
        public ManagementBaseObject NewEvent { get; } = new ManagementBaseObject();
    }

    public class ManagementEventWatcher
    {
        /// <summary>
        /// Processes are seen by polling every 250 ms, so one that starts and ends between two
        /// polls raises no event, where real WMI trace events report it.
        /// </summary>
        const int PollInterval           = 250;   // ms
        private readonly bool   stopTrace;
        private readonly object sync     = new object();
        private Dictionary<int, string> known;
        private Timer           timer;
        private int             generation;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            // Only a mention of Win32_ProcessStopTrace is looked for, and any other query is
            // watched as process starts, whereas the real watcher runs the query it is given.
            stopTrace = query.QueryString.IndexOf("Win32_ProcessStopTrace", StringComparison.OrdinalIgnoreCase) != -1;
        }

        public void Start()
        {
            lock (sync)
            {
                if (timer != null) return;
                known = Snapshot();
                timer = new Timer(Poll, ++generation, PollInterval, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                if (timer == null) return;
                timer.Dispose();
                timer = null;
                generation++;
            }
        }

        private bool IsRunning(int gen)
        {
            lock (sync) return timer != null && generation == gen;
        }

        private void Poll(object state)
        {
            int gen = (int)state;
            var now = Snapshot();
            List<string> names;
            lock (sync)
            {
                if (timer == null || generation != gen) return;
                var (from, to) = stopTrace ? (known, now) : (now, known);
                names = from.Where(p => !to.ContainsKey(p.Key)).Select(p => p.Value).ToList();
                known = now;
            }
            foreach (var name in names)
            {
                if (!IsRunning(gen)) return;   // a handler stopped this watcher
                var e = new EventArrivedEventArgs();
                e.NewEvent.Properties["ProcessName"] = new PropertyData { Value = name };
                EventArrived?.Invoke(this, e);
            }
            lock (sync)
            {
                if (timer != null && generation == gen)
                    timer.Change(PollInterval, Timeout.Infinite);
            }
        }

        private static Dictionary<int, string> Snapshot()
        {
            var procs = new Dictionary<int, string>();
            foreach (var p in Process.GetProcesses())
            {
                try { procs[p.Id] = p.ProcessName; }
                catch (InvalidOperationException) { }   // ended while being read
                finally { p.Dispose(); }
            }
            return procs;
        }
    }
}
