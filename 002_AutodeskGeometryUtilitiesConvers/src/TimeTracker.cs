/*
 * Collects timing in seconds for a conversion run. One stopwatch measures the whole source
 * conversion between StartConvertSources and StopConvertSources. Separately, per-call durations
 * for the design translator and ATF are appended to concurrent bags, from any thread. The
 * read-only properties derive totals, averages, differences and percentages from these,
 * GetTimingData bundles a selection into a dictionary, and Reset zeroes everything for a new run.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class TimeTracker
    {
        public double ConvertSourcesTime
        {
            get
            {
                return _convertSourcesTime;
            }
        }

        public double TotalDesignTranslatorTime
        {
            get
            {
                return _designTranslatorTimes.Sum();
            }
        }

        public double TotalATFTime
        {
            get
            {
                return _atfTimes.Sum();
            }
        }

        public double AverageDesignTranslatorTime
        {
            get
            {
                // Average throws on an empty sequence, so an empty bag reports 0.
                return _designTranslatorTimes.Any() ? _designTranslatorTimes.Average() : 0;
            }
        }

        public double AverageATFTime
        {
            get
            {
                return _atfTimes.Any() ? _atfTimes.Average() : 0;
            }
        }

        public double GUSDKTime
        {
            get
            {
                // Subtracts the average, not the total. For example, 10 s of source conversion
                // with translator calls of 4 s and 6 s gives 10 − 5 = 5 s.
                return ConvertSourcesTime - AverageDesignTranslatorTime;
            }
        }

        public double DesignTranslatorNonATFTime
        {
            get
            {
                // Continuing the example, ATF calls of 1 s and 3 s average 2, giving 5 − 2 = 3 s.
                return AverageDesignTranslatorTime - AverageATFTime;
            }
        }

        public double PercentDesignTranslatorNonATF
        {
            get
            {
                // The negated comparison returns 0 for NaN as well as for zero, which also avoids
                // dividing by zero.
                if (!(AverageDesignTranslatorTime > 0)) return 0;
                // In the example, 3 / 5 × 100 = 60 percent, and the ATF share below gives 2 / 5 ×
                // 100 = 40.
                return (DesignTranslatorNonATFTime / AverageDesignTranslatorTime) * 100;
            }
        }

        public double PercentDesignTranslatorATF
        {
            get
            {
                if (!(AverageDesignTranslatorTime > 0)) return 0;
                return (AverageATFTime / AverageDesignTranslatorTime) * 100;
            }
        }

        public int DesignTranslatorCallCount
        {
            get
            {
                return _designTranslatorTimes.Count;
            }
        }

        public int ATFCallCount
        {
            get
            {
                return _atfTimes.Count;
            }
        }

        /// <summary>
        /// Mixes totals and averages. In the example, "Total non-ATF" is 5 + 3 = 8, while "Total
        /// ATF" sums all ATF calls to 4 and "DesignTranslator" sums to 10.
        /// </summary>
        public Dictionary<string, double> GetTimingData()
        {
            return new Dictionary<string, double>
            {
                { "ConvertSources", ConvertSourcesTime },
                { "DesignTranslator", TotalDesignTranslatorTime },
                { "Percent DT non-ATF", PercentDesignTranslatorNonATF },
                { "Percent DT ATF", PercentDesignTranslatorATF },
                { "Total non-ATF", GUSDKTime + DesignTranslatorNonATFTime },
                { "Total ATF", TotalATFTime }
            }; 
        }

        // private fields
        private readonly object _lock = new object();
        /// <summary>
        /// The lock guards this stopwatch and the stored elapsed time. The bags below are
        /// thread-safe on their own, so the Add methods take no lock.
        /// </summary>
        private Stopwatch _convertSourcesStopwatch;
        private double _convertSourcesTime = 0;
        private ConcurrentBag<double> _designTranslatorTimes = new ConcurrentBag<double>();
        private ConcurrentBag<double> _atfTimes = new ConcurrentBag<double>();

        internal void StartConvertSources()
        {
            lock (_lock)
            {
                // Calling this again restarts timing and discards the earlier stopwatch.
                _convertSourcesStopwatch = Stopwatch.StartNew();
            }
        }

        internal void StopConvertSources()
        {
            lock (_lock)
            {
                // Stop without a prior Start does nothing and keeps the last recorded time.
                // Clearing the stopwatch afterwards makes a second Stop a no-op.
                if (_convertSourcesStopwatch != null)
                {
                    _convertSourcesStopwatch.Stop();
                    // Replaces the previous measurement rather than adding to it.
                    _convertSourcesTime = _convertSourcesStopwatch.Elapsed.TotalSeconds;
                    _convertSourcesStopwatch = null;
                }
            }
        }

        internal void AddDesignTranslatorTime(double timeInSeconds)
        {
            _designTranslatorTimes.Add(timeInSeconds);
        }

        internal void AddATFTime(double timeInSeconds)
        {
            _atfTimes.Add(timeInSeconds);
        }

        internal void Reset()
        {
            lock (_lock)
            {
                _convertSourcesTime = 0;
                _convertSourcesStopwatch = null;
                _designTranslatorTimes.Clear();
                _atfTimes.Clear();
            }
        }
    }
}
