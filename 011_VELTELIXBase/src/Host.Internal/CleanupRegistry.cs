using System;
using System.Collections.Generic;
using Action = VELTELIX.Base.Action;

namespace Host.Internal
{
    /// <summary>
    /// Cleanup work to do when the application domain shuts down, run stage by stage
    /// (<see cref="CleanupStage.Initial"/> first, <see cref="CleanupStage.Late"/> last).
    /// </summary>
    internal class CleanupRegistry
    {
        public enum CleanupStage
        {
            Initial,
            Early,
            Normal,
            Late,
        }

        /// <summary>A cleanup step that also has startup work (<see cref="Validate"/>) done when it is registered.</summary>
        public interface ICleanupAction
        {
            CleanupStage Stage { get; }

            void Validate();

            void Run();
        }

        private class Entry
        {
            public object Target;

            public CleanupStage Stage;
        }

        private static readonly CleanupRegistry cleanupActions = new CleanupRegistry();

        private List<Entry> entries = new List<Entry>();

        private bool hooked;

        private bool shutDown;

        public static CleanupRegistry CleanupActions
        {
            get
            {
                return cleanupActions;
            }
        }

        /// <summary>Runs the action's startup work now and its cleanup work at shutdown.</summary>
        public static void Register(ICleanupAction action)
        {
            action.Validate();
            cleanupActions.Add(new Action(action.Run), action.Stage);
        }

        /// <summary>Registers an action to run at shutdown. False when shutdown has already begun.</summary>
        public bool Register(Action action, CleanupStage stage)
        {
            return Add(action, stage);
        }

        /// <summary>Registers an object to dispose at shutdown. False when shutdown has already begun.</summary>
        public bool Register(IDisposable target, CleanupStage stage)
        {
            return Add(target, stage);
        }

        public void Unregister(Action action)
        {
            Remove(action);
        }

        public void Unregister(IDisposable target)
        {
            Remove(target);
        }

        private bool Add(object target, CleanupStage stage)
        {
            lock (this)
            {
                if (shutDown)
                {
                    return false;
                }
                if (!hooked)
                {
                    hooked = true;
                    AppDomain.CurrentDomain.ProcessExit += OnShutdown;
                    AppDomain.CurrentDomain.DomainUnload += OnShutdown;
                }
                Entry entry = new Entry();
                entry.Target = target;
                entry.Stage = stage;
                entries.Add(entry);
                return true;
            }
        }

        private void Remove(object target)
        {
            lock (this)
            {
                for (int i = entries.Count - 1; i >= 0; i--)
                {
                    if (object.Equals(entries[i].Target, target))
                    {
                        entries.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void OnShutdown(object sender, EventArgs e)
        {
            RunAll();
        }

        /// <summary>Runs all registered cleanup, stage by stage; later registrations are refused.</summary>
        internal void RunAll()
        {
            List<Entry> list;
            lock (this)
            {
                if (shutDown)
                {
                    return;
                }
                shutDown = true;
                list = new List<Entry>(entries);
                entries.Clear();
            }
            VELTELIX.Base.Runtime.HasShutdown = true;
            foreach (CleanupStage stage in new CleanupStage[] { CleanupStage.Initial, CleanupStage.Early, CleanupStage.Normal, CleanupStage.Late })
            {
                foreach (Entry entry in list)
                {
                    if (entry.Stage != stage)
                    {
                        continue;
                    }
                    try
                    {
                        Action action = entry.Target as Action;
                        if (action != null)
                        {
                            action();
                        }
                        else
                        {
                            ((IDisposable)entry.Target).Dispose();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
