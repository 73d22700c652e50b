/*
 * Adds up elapsed milliseconds and call counts for named operations and formats them as count and
 * average lines. Start returns a scope that measures with an ElapsedTimer until it is disposed,
 * and then adds the result to its metric under a lock. The metrics are static readonly fields of
 * the nested Metrics classes. WriteAllMetrics prints all ten of them in a fixed order.
 */
namespace Host.Internal
{
    using System;
    using System.Text;
    using VELTELIX.Base;

    internal class TimingMetric
    {
        private string name;
        private long totalMilliseconds;
        private long count;

        /// <summary>
        /// The constructor is private, so the static fields in Metrics are the only instances.
        /// </summary>
        private TimingMetric(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Use it in a using block: the measurement runs until Dispose, and a scope that is never
        /// disposed adds nothing.
        /// </summary>
        public IDisposable Start()
        {
            return new TimingMetric.TimingScope(this);
        }

        /// <summary>
        /// Locking on the instance lets scopes on different threads finish at the same time without
        /// losing counts.
        /// </summary>
        private void Add(long ms)
        {
            lock (this)
            {
                this.totalMilliseconds += ms;
                this.count += 1;
            }
        }

        /// <summary>
        /// Integer division truncates, so 3 samples totalling 10 ms show an average of 3. A metric
        /// with no samples shows -- and avoids dividing by zero.
        /// </summary>
        public override string ToString()
        {
            string text;
            if ((this.count == 0L))
            {
                text = "--";
            }
            else
            {
                long average = (this.totalMilliseconds / this.count);
                text = string.Format("Count={0}, Average(ms)={1}", this.count, ElapsedTimer.FormatMilliseconds(average));
            }
            text = string.Format("{0}: {1}", this.name, text);
            return text;
        }

        /// <summary>
        /// Appends one line per metric: the seven session metrics first, then load, render and
        /// save.
        /// </summary>
        public static void WriteAllMetrics(StringBuilder sb)
        {
            sb.AppendLine(Metrics.SessionMetrics.SessionAll.ToString());
            sb.AppendLine(Metrics.SessionMetrics.SessionInit.ToString());
            sb.AppendLine(Metrics.SessionMetrics.SessionConvert.ToString());
            sb.AppendLine(Metrics.SessionMetrics.SessionConvert1.ToString());
            sb.AppendLine(Metrics.SessionMetrics.SessionConvert2.ToString());
            sb.AppendLine(Metrics.SessionMetrics.SessionConvert3.ToString());
            sb.AppendLine(Metrics.SessionMetrics.SessionPostProcess.ToString());
            sb.AppendLine(Metrics.PdfLoad.ToString());
            sb.AppendLine(Metrics.PdfRender.ToString());
            sb.AppendLine(Metrics.PdfSave.ToString());
        }

        internal class Metrics
        {
            public static readonly TimingMetric PdfLoad = new TimingMetric("PDF.Load");
            public static readonly TimingMetric PdfRender = new TimingMetric("PDF.Render");
            public static readonly TimingMetric PdfSave = new TimingMetric("PDF.Save");


            #region 類別宣告
            internal class SessionMetrics
            {
                public static readonly TimingMetric SessionAll = new TimingMetric("PDF.Session.All");
                public static readonly TimingMetric SessionInit = new TimingMetric("PDF.Session.Init");
                public static readonly TimingMetric SessionConvert = new TimingMetric("PDF.Session.Convert");
                public static readonly TimingMetric SessionConvert1 = new TimingMetric("PDF.Session.Convert1");
                public static readonly TimingMetric SessionConvert2 = new TimingMetric("PDF.Session.Convert2");
                public static readonly TimingMetric SessionConvert3 = new TimingMetric("PDF.Session.Convert3");
                public static readonly TimingMetric SessionPostProcess = new TimingMetric("PDF.Session.PostProcess");
            }
            #endregion
        }

        /// <summary>
        /// One measurement. The timer starts in the constructor, so timing begins when Start is
        /// called.
        /// </summary>
        private class TimingScope : IDisposable
        {
            private TimingMetric metric;
            private ElapsedTimer timer;

            #region 方法宣告
            public TimingScope(TimingMetric metric)
            {
                this.metric = metric;
                this.timer = new ElapsedTimer();
                this.timer.StartMeasuring();
            }
            /// <summary>
            /// Implemented explicitly, so Dispose is reached through IDisposable, as a using block
            /// does. The elapsed milliseconds are added once the timer stops.
            /// </summary>
            void IDisposable.Dispose()
            {
                this.timer.StopMeasuring();
                this.metric.Add(this.timer.MeasuredMilliseconds);
            }
            #endregion 
        }
    }
}
