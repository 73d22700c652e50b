using System.Diagnostics;

namespace Host.Internal
{
    /// <summary>Measures elapsed time in milliseconds.</summary>
    internal class ElapsedTimer
    {
        private Stopwatch stopwatch = new Stopwatch();

        public void Start()
        {
            stopwatch.Start();
        }

        public int ElapsedMilliseconds
        {
            get
            {
                return (int)stopwatch.ElapsedMilliseconds;
            }
        }

        /// <summary>Starts measuring.</summary>
        public void StartMeasuring()
        {
            stopwatch.Start();
        }

        /// <summary>Stops measuring.</summary>
        public void StopMeasuring()
        {
            stopwatch.Stop();
        }

        /// <summary>The measured time in milliseconds.</summary>
        public long MeasuredMilliseconds
        {
            get
            {
                return stopwatch.ElapsedMilliseconds;
            }
        }

        /// <summary>Formats a number of milliseconds (callers label it "ms").</summary>
        public static string FormatMilliseconds(long milliseconds)
        {
            return milliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
