/*
 * Tracks navigation for one web view with a three-state machine (Idle, Loading, Ready) and a queue
 * of tasks. Each Create method builds a task and passes it to EnqueueNavigation, which holds it in
 * a list until the state is Ready and otherwise starts it at once, cancelling the previous current
 * task. BeginNavigation sets the state to Loading or Ready. CompleteNavigation, when called for
 * the initial task's ID or for a new window, moves Loading to Ready and flushes the queue. Reset
 * cancels the current task, rebuilds the initial task and the message dispatcher, and returns the
 * tasks that were waiting. Incoming messages pass through the dispatcher to ProcessMessage, which
 * hands capture-state and cookie-policy data to tasks looked up by ID.
 */
using App.Internal;
using System;
using System.Collections.Generic;

namespace App.Internal {
    internal class NavigationManager {
        private VELTELIX.WebBrowser.WebView webView;
        /// <summary>
        /// Only Ready lets EnqueueNavigation start a task directly; in Idle or Loading tasks wait
        /// in queuedTasks.
        /// </summary>
        private NavigationState state;
        private VELTELIX.WebBrowser.NavigationTask initialTask;
        /// <summary>
        /// The task started last; StartTask and Reset cancel it with Canceled before replacing or
        /// clearing it.
        /// </summary>
        private VELTELIX.WebBrowser.NavigationTask currentTask;
        /// <summary>
        /// Null when nothing waits; created on first enqueue and set back to null by Reset and
        /// CompleteNavigation, and NotifyNavigation reads its null-ness.
        /// </summary>
        private List<VELTELIX.WebBrowser.NavigationTask> queuedTasks;
        private MessageDispatcher dispatcher;

        public NavigationManager(VELTELIX.WebBrowser.WebView webView) {
            this.webView = webView;
            // Reset builds the initial task and dispatcher here; its returned array is null
            // because no queue exists yet.
            this.Reset();
        }

        public VELTELIX.WebBrowser.WebView GetWebView() {
            return this.webView;
        }

        /// <summary>
        /// Whether this page is ready to start navigation tasks.
        /// </summary>
        public bool IsReady() {
            return this.state == NavigationState.Ready;
        }

        /// <summary>
        /// Cancel the current task and start over.
        /// </summary>
        public VELTELIX.WebBrowser.NavigationTask[] Reset() {
            // Return pending tasks together.
            VELTELIX.WebBrowser.NavigationTask[] pendingTasks = null;
            // The copy is taken before the queue is dropped below, so the caller receives the
            // waiting tasks; they are not cancelled here.
            if (this.queuedTasks != null) {
                pendingTasks = this.queuedTasks.ToArray();
            }
            // Cancel the navigation if it's started.
            if (this.currentTask != null) {
                this.currentTask.rnde(VELTELIX.WebBrowser.ErrorCode.Canceled, ToggleState.Off);
                this.currentTask = null;
            }
            // From Idle, new tasks only queue until BeginNavigation or CompleteNavigation makes
            // the state Ready.
            this.state = NavigationState.Idle;

            // Create the initial navigation task.
            NavigationFlags eFlag = VELTELIX.WebBrowser.NavigationTask.chbj;
            // The flag picked from webView.asyx is turned into a string and passed where
            // CreateNavigation passes its spec.
            if (this.webView.asyx) {
                eFlag = VELTELIX.WebBrowser.NavigationTask.chbk;
            }
            this.initialTask = new VELTELIX.WebBrowser.NavigationTask(this, MessageKind.LoadUrl, eFlag.ToString(), null, null, false, true);
            this.initialTask.chbz = true;

            // Re-create a callback processor
            if (this.dispatcher != null) this.dispatcher.siqf();
            // The old dispatcher gets siqf before it is replaced, so messages reach only the new
            // one.
            this.dispatcher = new MessageDispatcher(this.ProcessMessage);
            this.queuedTasks = null;

            return pendingTasks;
        }

        /// <summary>
        /// Navigate to a URL.
        /// A navigation task may not be started at once. If the page is not ready, the
        /// task will wait.
        /// </summary>
        public VELTELIX.WebBrowser.NavigationTask CreateNavigation(string spec, VELTELIX.WebBrowser.Request mrq, bool reportState) {
            VELTELIX.WebBrowser.NavigationTask navigationTask = new VELTELIX.WebBrowser.NavigationTask(this, MessageKind.LoadUrl, spec, null, mrq, false, false);
            if (reportState) {
                navigationTask.tjnd();
            }
            this.EnqueueNavigation(navigationTask);
            return navigationTask;
        }

        /// <summary>
        /// Add a navigation task to wait in line.
        /// </summary>
        internal void EnqueueNavigation(VELTELIX.WebBrowser.NavigationTask task) {
            // In Idle or Loading the task waits; only Ready starts it immediately.
            if (this.state != NavigationState.Ready) {
                // Wait in line, navigation task to start will be determined in CompleteNavigation().
                if (this.queuedTasks == null) {
                    this.queuedTasks = new List<VELTELIX.WebBrowser.NavigationTask>();
                }
                this.queuedTasks.Add(task);
            } else {
                this.StartTask(task);
            }
        }

        /// <summary>
        /// Get pending tasks
        /// </summary>
        internal VELTELIX.WebBrowser.NavigationTask[] QueuedNavigations { 
            get {
                if (this.queuedTasks != null) {
                    // A copy, so callers cannot change the queue; null means no tasks wait.
                    return this.queuedTasks.ToArray();
                }
                return null;
            }
        }
       
        /// <summary>
        /// Create a task for a command message and queue it.
        /// </summary>
        private VELTELIX.WebBrowser.NavigationTask EnqueueMessageTask(MessageWriter cb) {
            VELTELIX.WebBrowser.NavigationTask navigationTask = new VELTELIX.WebBrowser.NavigationTask(this, cb);
            // The ID comes from the new task, so the task must exist before the writer is given
            // its ID.
            cb.uvsv(navigationTask.ID);
            this.EnqueueNavigation(navigationTask);
            return navigationTask;
        }

        /// <summary>
        /// Do a toggle command.
        /// </summary>
        public VELTELIX.WebBrowser.NavigationTask CreateToggleTask(bool ignoreCommand) {
            MessageWriter cb = new MessageWriter(MessageKind.Toggle);
            cb.hwaq(ignoreCommand);
            return this.EnqueueMessageTask(cb);
        }

        /// <summary>
        /// Do a GoBack.
        /// </summary>
        public VELTELIX.WebBrowser.NavigationTask CreateGoBackTask() {
            MessageWriter cb = new MessageWriter(MessageKind.GoBack);
            return EnqueueMessageTask(cb);
        }

        /// <summary>
        /// Do a GoForward.
        /// </summary>
        public VELTELIX.WebBrowser.NavigationTask CreateGoForwardTask() {
            MessageWriter cb = new MessageWriter(MessageKind.GoForward);
            return EnqueueMessageTask(cb);
        }

        /// <summary>
        /// Request a stop.
        /// </summary>
        public void RequestStop() {
            MessageWriter cb = new MessageWriter(MessageKind.Stop);
            EnqueueMessageTask(cb);
        }

        /// <summary>
        /// Load html content.
        /// </summary>
        public VELTELIX.WebBrowser.NavigationTask CreateFrameNavigation(string content, string url, bool reportState) {
            if (string.IsNullOrEmpty(url)) {
                // Null or empty URLs become about:blank.
                url = "about:blank";
            }
            // reportState goes into the constructor here, whereas CreateNavigation calls tjnd on
            // the task instead.
            VELTELIX.WebBrowser.NavigationTask navigationTask = new VELTELIX.WebBrowser.NavigationTask(this, MessageKind.LoadContent, url, content, null, reportState, false);
            this.EnqueueNavigation(navigationTask);
            return navigationTask;
        }

        private void StartTask(VELTELIX.WebBrowser.NavigationTask task) {
            // Starting the already current task does nothing, so a task is never cancelled by its
            // own start.
            if (task != this.currentTask) {
                var lastTask = this.currentTask;
                this.currentTask = task;
                if (lastTask != null) {
                    lastTask.rnde(VELTELIX.WebBrowser.ErrorCode.Canceled, ToggleState.Off);
                }
                this.currentTask.tjnf();
            }
        }

        internal void HandleNewWindow(int taskId) {
            if (this.webView.IsNewWindow) {
                this.CompleteNavigation(taskId);
            }
        }

        internal void CompleteNavigation(int taskId) {
            // Completions for tasks other than the initial one are ignored unless the web view is
            // a new window.
            if (taskId != this.initialTask.ID && !this.webView.IsNewWindow) {
                return;
            }
            // Only the Loading to Ready step does work; in Idle or Ready the whole block,
            // including iawr, is skipped.
            if (this.state == NavigationState.Loading) {
                this.state = NavigationState.Ready;
                if (this.queuedTasks != null) {
                    // Process the pending tasks.
                    var pendingTasks = this.queuedTasks;
                    // The queue is cleared before starting tasks; with the state now Ready, later
                    // enqueues start directly.
                    this.queuedTasks = null;
                    // The last load task; every task before it is canceled.
                    int firstTaskIndex = -1;
                    // Example: queue [GoBack, LoadUrl A, Toggle, LoadContent B, Stop] gives index
                    // 3, so tasks 0 to 2 are cancelled and B then Stop are started in order,
                    // leaving Stop as currentTask. With no load task the index stays -1 and every
                    // task starts.
                    for (int i = 0; i < pendingTasks.Count; i++) {
                        if (this.IsLoadTask(pendingTasks[i])) {
                            firstTaskIndex = i;
                        }
                    }
                    for (int i = 0; i < pendingTasks.Count; i++) {
                        VELTELIX.WebBrowser.NavigationTask task = pendingTasks[i];
                        if (i < firstTaskIndex) {
                            // Ignore this task, and cancel it.
                            task.rnde(VELTELIX.WebBrowser.ErrorCode.Canceled, ToggleState.Off);
                        } else {
                            this.currentTask = task;
                            task.tjnf();
                        }
                    }
                }
                this.webView.iawr();
            }
        }

        private bool IsLoadTask(VELTELIX.WebBrowser.NavigationTask task) {
            MessageKind cmd = task.tjni();
            return cmd == MessageKind.LoadUrl || cmd == MessageKind.LoadContent;
        }

        /// <summary>
        /// enabled ends true only when the task is current, nothing is queued, iazj reports the
        /// task ID and handled is false.
        /// </summary>
        internal void NotifyNavigation(VELTELIX.WebBrowser.NavigationTask task, bool handled) {
            bool enabled = false;
            bool inWrapTask = this.webView.iazj(task.ID);
            if (task == this.currentTask) {
                if (this.queuedTasks == null) {
                    enabled = true;
                }
            }
            if ((!inWrapTask) || handled) {
                enabled = false;
            }
                
            this.webView.iazk(task, enabled);
        }

        internal void NotifyNavigationStarted(VELTELIX.WebBrowser.NavigationTask task) {
            this.webView.iazl(task);
        }

        internal int BeginNavigation(bool alive, string url, bool startTask) {
            // Loading is set first, then one of three cases decides whether it stays.
            this.state = NavigationState.Loading;
            if (alive) {
                this.initialTask.Url = url;
                // For this exact URL the state becomes Ready at once, so later calls to
                // EnqueueNavigation start tasks directly and CompleteNavigation finds no Loading
                // state.
                if (url == "about:blank#blocked") {
                    this.state = NavigationState.Ready;
                }
            } else if (startTask) {
                // Not alive but startTask: the initial task is started and the state stays Loading
                // until CompleteNavigation.
                this.initialTask.tjnf();
            } else {
                // Neither alive nor startTask: the state goes straight to Ready without starting
                // the initial task.
                this.state = NavigationState.Ready;
            }
            // This ID is the one CompleteNavigation compares against.
            return this.initialTask.ID;
        }

        internal void WaitForNavigation() {
            // Blocks the caller on the initial task's WaitOne.
            this.initialTask.WaitOne();
        }

        internal void DispatchMessage(MessageReader ef) {
            // Messages go through the dispatcher, which was created with ProcessMessage as its
            // callback.
            this.dispatcher.ulgb(ef);
        }

        private void ProcessMessage(MessageReader ef) {
            // Integers are read in order: task ID, category, then one more value whose meaning
            // depends on the category.
            if (ef.bcig == MessageKind.CaptureState) {
                int taskId = ef.xwul();
                NavigationMessages.MessageCategory state = (NavigationMessages.MessageCategory)ef.xwul();
                if (state == NavigationMessages.MessageCategory.Action) {
                    VELTELIX.WebBrowser.NavigationTask task = VELTELIX.WebBrowser.NavigationTask.tjne(taskId);
                    if (task != null) {
                        int arg = ef.xwul();
                        // The low 16 bits give the action and the bits above give the page ID; for
                        // arg 0x00030002, what is 2 and page_id is 3.
                        NavigationMessages.ActionKind what = (NavigationMessages.ActionKind)(arg & 0xffff);
                        int page_id = (arg >> 16);
                        task.tjng(what, page_id);
                    }
                } else if (state == NavigationMessages.MessageCategory.Change) {
                    NavigationMessages.ChangeKind inputs = (NavigationMessages.ChangeKind)ef.xwul();
                    if (inputs == NavigationMessages.ChangeKind.ScriptDialog) {
                        // Only a ScriptDialog change marks the task; other change kinds are read
                        // and dropped.
                        VELTELIX.WebBrowser.NavigationTask task = VELTELIX.WebBrowser.NavigationTask.tjne(taskId);
                        if (task != null) {
                            task.chcb = true;
                        }
                    }
                }
            } else if (ef.bcig == MessageKind.CookiePolicy) {
                int taskId = ef.xwul();
                // Task ID and policy are read even when no task matches, so the reader still moves
                // past them.
                CookiePolicy policy = (CookiePolicy)ef.xwul();
                VELTELIX.WebBrowser.NavigationTask task = VELTELIX.WebBrowser.NavigationTask.tjne(taskId);
                if (task != null) {
                    task.tjnh(policy, ef);
                }
            }
        }

        /// <summary>
        /// Idle after Reset, Loading after BeginNavigation, Ready once loading finishes or is
        /// skipped.
        /// </summary>
        private enum NavigationState {
            Idle = 0,
            Loading = 1,
            Ready = 2,
        }
    }
}
