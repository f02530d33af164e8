/*
 * Keeps named one-shot timers in a static dictionary so callers can create, re-arm, change and
 * dispose them by name. Each timer is built with period 0, so it fires once per due time and fires
 * again when UpdateTimer or ModifyTimer calls Change. A per-name tick counter sits beside each
 * timer and is advanced by IncrementTickCount.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MW3
{
    public class TimerPool
    {
        protected class TimerDetail
        {
            public Timer tm;
            public int delay;
            public int repeat;
            public int TickCount = 0;

            public TimerDetail(TimerCallback tcb, Typer tp, int timerDelay, int timerRepeat)
            {
                // The first call waits delay plus repeat, e.g. 300 and 50 give 350 ms. The PieMsg
                // form waits delay only.
                tm = new Timer(tcb, tp, timerDelay + timerRepeat, 0);
                delay = timerDelay;
                repeat = timerRepeat;
            }

            public TimerDetail(TimerCallback tcb, PieMsg pm, int timerDelay, int timerRepeat)
            {
                tm = new Timer(tcb, pm, timerDelay, 0);
                delay = timerDelay;
                repeat = timerRepeat;
            }
        }


        static Dictionary<string, TimerDetail> timers = new Dictionary<string, TimerDetail>();

        
        public static void CreateTimer(string name, TimerCallback tcb, Typer tp, int delay, int repeatRate)
        {
            TimerDetail td = new TimerDetail(tcb, tp, delay, repeatRate);
            // A name already in the pool makes Add throw ArgumentException.
            timers.Add(name, td);
        }

        public static void CreateTimer(string name, TimerCallback tcb, PieMsg pm, int delay, int repeatRate)
        {
            TimerDetail td = new TimerDetail(tcb, pm, delay, repeatRate);
            timers.Add(name, td);
        }

        public static void DisposeTimer(string Tname)
        {
            if (timers.ContainsKey(Tname))
            {
                timers[Tname].tm.Dispose();
                timers.Remove(Tname);
            }
        }
        public static void DisposeAllTimers()
        {
            // ToList snapshots the keys, so removing entries does not break the enumeration.
            foreach (string key in timers.Keys.ToList())
            {
                timers[key].tm.Dispose();
                timers.Remove(key);
            }
        }

        public static bool TimerExists(string Tname)
        {
            if (timers.ContainsKey(Tname)) return true;
            else return false;
        }

        public static bool TimerChange(string Tname, int RepeatRate)
        {
            if (timers.ContainsKey(Tname))
            {
                // True only when the timer exists and its stored repeat rate differs from
                // RepeatRate. An unknown name gives false.
                if (timers[Tname].repeat != RepeatRate) return true;
            }
            return false;
        }

        public static void ModifyTimer(string Tname, int Delay, int RepeatRate)
        {
            foreach (KeyValuePair<string, TimerDetail> kvp in timers)
            {
                if (kvp.Key == Tname)
                {
                    if (kvp.Value.repeat != RepeatRate)
                    {
                        // The next call comes after RepeatRate ms; Delay is only stored. When the
                        // rate is unchanged, nothing is re-armed or stored.
                        kvp.Value.tm.Change(RepeatRate, 0);
                        kvp.Value.delay = Delay;
                        kvp.Value.repeat = RepeatRate;
                    }
                }
            }
        }

        public static void UpdateTimer(string Tname)
        {
            if (timers.ContainsKey(Tname))
                timers[Tname].tm.Change(timers[Tname].repeat, 0);
        }

        public static int GetTickCount(string Tname)
        {
            int ticks = 0;
            // Unknown names read as 0, the same as a timer that was never incremented.
            if (timers.ContainsKey(Tname)) ticks = timers[Tname].TickCount;

            return ticks;
        }

        public static void IncrementTickCount(string Tname)
        {
            if (timers.ContainsKey(Tname)) timers[Tname].TickCount++;
        }


    }
}
