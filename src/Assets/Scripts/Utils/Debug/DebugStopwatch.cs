/*
 * Keeps named stopwatches for quick timing: Start resets and runs the one for an id, and Stop
 * halts it and logs the label with its elapsed ticks.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Assets.Scripts
{
    /// <summary>
    /// Easy simple stopwatch class for debugging.
    /// </summary>
    public static class DebugStopwatch
    {
        private static Dictionary<string, Stopwatch> _stopwatches = new Dictionary<string, Stopwatch>();

        public static void Start(string id = "")
        {
            if (!_stopwatches.ContainsKey(id))
            {
                _stopwatches[id] = new Stopwatch();
            }
            _stopwatches[id].Reset();
            _stopwatches[id].Start();
        }

        public static void Stop(string output, string id = "")
        {
            // Stopping an id never started creates a fresh stopwatch, which logs 0 rather than
            // failing.
            if (!_stopwatches.ContainsKey(id))
            {
                _stopwatches[id] = new Stopwatch();
            }
            _stopwatches[id].Stop();
            // ElapsedTicks are raw timer ticks; divide by Stopwatch.Frequency to get seconds.
            Logging.LogMessage(output + " " + _stopwatches[id].ElapsedTicks);
        }
    }

}
