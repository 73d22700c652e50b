using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Host.Internal;

namespace Pdf.Internal
{
    /// <summary>
    /// Trace output of the conversion pipeline.
    /// </summary>
    internal static class Log
    {
        public static void Write(string message)
        {
            Logger.Log(message);
        }
    }

    /// <summary>
    /// JavaScript literals for scripts built on the host.
    /// </summary>
    internal static class JavaScriptLiteral
    {
        /// <summary>
        /// A JavaScript string literal for value ("null" when value is null).
        /// </summary>
        public static string Quote(string value)
        {
            if (value == null) return "null";
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 32 || c == '<' || c > 126) sb.AppendFormat("\\u{0:x4}", (int)c);
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    internal static class UrlUtil
    {
        /// <summary>
        /// The base URL of a document URL: up to and including the last '/' of its path (null if url is no
        /// absolute URL).
        /// </summary>
        public static string GetBaseUrl(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return null;
            string path = uri.GetLeftPart(UriPartial.Path);
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(0, slash + 1);
        }
    }

    /// <summary>
    /// Debug settings of the pipeline.
    /// </summary>
    internal static class DebugSettings
    {
        /// <summary>
        /// When set (environment variable VELTELIX_PDF_DUMP), every PDF the renderer returns is also written
        /// to this file (numbered when it exists).
        /// </summary>
        public static string DumpFile = System.Environment.GetEnvironmentVariable("VELTELIX_PDF_DUMP");
    }

    internal static class CurrentProcess
    {
        /// <summary>
        /// The id of this process (the renderer writes page images into its memory).
        /// </summary>
        public static int GetId()
        {
            return Process.GetCurrentProcess().Id;
        }
    }

    internal static class DebuggerState
    {
        /// <summary>
        /// Whether a debugger is attached (waits then never time out).
        /// </summary>
        public static bool IsAttached()
        {
            return Debugger.IsAttached;
        }
    }

    /// <summary>
    /// Measures elapsed time from its creation.
    /// </summary>
    internal class StopwatchTimer
    {
        private readonly Stopwatch watch = Stopwatch.StartNew();

        /// <summary>
        /// Milliseconds since creation.
        /// </summary>
        public int ElapsedMilliseconds()
        {
            return (int)watch.ElapsedMilliseconds;
        }
    }

    internal static class TimeJitter
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// A random value in [0, range), so that engines do not all recycle at once.
        /// </summary>
        public static int Next(int range)
        {
            lock (random) return range <= 0 ? 0 : random.Next(range);
        }
    }

    /// <summary>
    /// Tracks conversions running on the current thread (a conversion may start another one, e.g. for
    /// header and footer pages).
    /// </summary>
    internal static class ExecutionTracker
    {
        [ThreadStatic]
        private static int depth;

        public static int Depth { get { return depth; } }

        public static IDisposable Enter()
        {
            depth++;
            return new Scope();
        }

        private class Scope : IDisposable
        {
            private bool disposed;

            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                depth--;
            }
        }
    }

    /// <summary>
    /// Services of the application: started when registered, stopped in order when the application shuts
    /// down; and callbacks run at shutdown.
    /// </summary>
    internal static class AppHost
    {
        internal enum StopOrder
        {
            Startup = 0,
            Normal = 1,
            Shutdown = 2,
            Last = 3
        }

        internal interface IService
        {
            StopOrder ServiceOrder { get; }

            void Start();

            void Stop();
        }

        private static readonly List<IService> services = new List<IService>();
        private static bool hooked;

        /// <summary>
        /// Registers and starts a service.
        /// </summary>
        public static void Register(IService service)
        {
            lock (services)
            {
                Hook();
                services.Add(service);
            }
            service.Start();
        }

        private static void Hook()
        {
            if (hooked) return;
            hooked = true;
            AppDomain.CurrentDomain.ProcessExit += delegate { Shutdown(); };
            AppDomain.CurrentDomain.DomainUnload += delegate { Shutdown(); };
        }

        private static void Shutdown()
        {
            ShutdownCallbacks.RunAll();
            IService[] list;
            lock (services)
            {
                list = services.ToArray();
                services.Clear();
            }
            Array.Sort(list, (a, b) => b.ServiceOrder.CompareTo(a.ServiceOrder));
            foreach (IService service in list)
            {
                try { service.Stop(); } catch (Exception ex) { Logger.Log("Service stop failed: " + ex.Message); }
            }
        }

        /// <summary>
        /// Callbacks run when the application shuts down.
        /// </summary>
        internal static class ShutdownCallbacks
        {
            private static readonly List<KeyValuePair<System.Action, StopOrder>> callbacks = new List<KeyValuePair<System.Action, StopOrder>>();

            public static void Add(System.Action callback, StopOrder order)
            {
                lock (services) Hook();
                lock (callbacks) callbacks.Add(new KeyValuePair<System.Action, StopOrder>(callback, order));
            }

            public static void Remove(System.Action callback)
            {
                lock (callbacks) callbacks.RemoveAll(c => c.Key == callback);
            }

            internal static void RunAll()
            {
                KeyValuePair<System.Action, StopOrder>[] list;
                lock (callbacks)
                {
                    list = callbacks.OrderBy(c => c.Value).ToArray();
                    callbacks.Clear();
                }
                foreach (KeyValuePair<System.Action, StopOrder> c in list)
                {
                    try { c.Key(); } catch (Exception ex) { Logger.Log("Shutdown callback failed: " + ex.Message); }
                }
            }
        }
    }
}
