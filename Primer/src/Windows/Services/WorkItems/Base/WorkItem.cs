using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Primer.Windows.Services.WorkItems.Base
{
    /// <summary>
    /// Base class for timer-based work items.
    /// </summary>
    public abstract class WorkItem 
    {
        // Lock object for synchronizing work item signalling.
        private static readonly object lockObj = new object();
        /// <summary>
        /// Set only after this item has taken its pause signal, and cleared by Resume, so each
        /// pause round counts an item at most once.
        /// </summary>
        protected bool Signaled;

        // Timer.
        protected Timer Timer { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is currently running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        public bool IsRunning { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is currently stopping.
        /// </summary>
        /// <value><c>true</c> if this instance is stopping; otherwise, <c>false</c>.</value>
        public bool IsStopping { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is currently stopped.
        /// </summary>
        /// <value><c>true</c> if this instance is stopped; otherwise, <c>false</c>.</value>
        public bool IsStopped { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is currently pausing.
        /// </summary>
        /// <value><c>true</c> if this instance is pausing; otherwise, <c>false</c>.</value>
        public bool IsPausing { get; set; }

        /// <summary>
        /// Gets the name of the current user.
        /// </summary>
        public string CurrentUser { get; protected set; }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public string ConnectionString { get; protected set; }

        /// <summary>
        /// Gets or sets the name of the work.
        /// </summary>
        protected string WorkItemName { get; set; }

        // Controller that coordinates pausing and stopping of all work items.
        public readonly WorkItemController workItemController = WorkItemController.Instance;

        /// <summary>
        /// Called when [timer_ elapsed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        protected abstract void OnTimer_Elapsed(object sender, ElapsedEventArgs e);

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItem" /> class.
        /// </summary>
        /// <param name="interval">The interval.</param>
        /// <param name="currentUser">The current user.</param>
        /// <param name="connectionString">The connection string.</param>
        protected WorkItem(double interval, string currentUser, string connectionString)
        {
            ConnectionString = connectionString;
            CurrentUser = currentUser;

            // The timer is created disabled. Nothing fires until Start, so the Elapsed handler
            // never runs while the constructor is still executing.
            Timer = new Timer();
            Timer.Elapsed += OnTimer_Elapsed;
            Timer.Interval = interval;

            // Each item adds itself to the singleton's Stopping event; RemoveWorkItem takes it off.
            workItemController.Stopping += StopService;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public virtual void Start()
        {
            // Open timer for continuous execution.
            Timer.Enabled = true;
            Timer.Start();
            IsStopped = false;
            
            Trace.WriteLine(string.Format("{0} is scheduled to start. Interval={1}",WorkItemName, Timer.Interval));
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public virtual void Stop()
        {
            Trace.WriteLine(string.Format("{0} is stopping.", WorkItemName));

            // This is set before the timer is disabled, so a tick already in progress can see the
            // stop request when it finishes.
            IsStopping = true;

            // Close timer from further execution.
            Timer.Enabled = false;
            Timer.Stop();

            // Only an idle item signals StopEvent here.
            if (!IsRunning)
            {
                Trace.WriteLine(string.Format("{0} has stopped.", WorkItemName));

                // Signal that we are stopped if we are done with our task.
                workItemController.StopEvent.Signal();
                IsStopped = true;
            }
        }

        /// <summary>
        /// Resumes this instance if this WorkItem's <see cref="Pause"/> method was called.
        /// </summary>
        public virtual void Resume()
        {
            // Open timer.
            Timer.Enabled = true;
            IsPausing = false;
            // This lets the next Pause count this item again.
            Signaled = false;

            Trace.WriteLine(string.Format("{0} has resumed.", WorkItemName));
        }

        /// <summary>
        /// Pauses this instance.
        /// 
        /// Does not guarantee this WorkItem will pause immediately. Ensure that the Run()
        /// code block is short enough so that it will pause soon after finishing up its task.
        /// </summary>
        public virtual void Pause()
        {
            Trace.WriteLine(string.Format("{0} is pausing.", WorkItemName));

            IsPausing = true;
            Timer.Enabled = false;

            // An item in the middle of Run does not signal here. TryEnter waits for the lock while
            // another item holds it, so every idle item signals.
            if (!IsRunning && Monitor.TryEnter(lockObj, Timeout.Infinite))
            {
                try
                {
                    Trace.WriteLine(string.Format("{0} has paused.", WorkItemName));
                    // CountdownEvent.Signal throws InvalidOperationException at zero, so the count
                    // is checked first. A second Pause in the same round only logs.
                    if (!Signaled && workItemController.PauseEvent.CurrentCount > 0)
                    {
                        workItemController.PauseEvent.Signal();
                        Signaled = true;

                    }
                    else
                        Trace.WriteLine(string.Format("Attempted to send pause signal but event was already signaled for workItem = {0}", WorkItemName));
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }

            }

        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public void StopService(object sender, EventArgs e)
        {
            // IsStopped guards against signalling StopEvent twice for one item, which would either
            // throw at zero or release waiters too early.
            if (!IsStopped)
            {
                Trace.WriteLine(string.Format("StopService event fired for {0}",WorkItemName));
                
                Timer.Enabled = false;
                IsStopping = true;
                // A running item only logs here and leaves its StopEvent signal to whatever code
                // runs after Run finishes.
                if (!IsRunning)
                {
                    Trace.WriteLine(string.Format("Signaling stop for {0}",WorkItemName));
                    workItemController.StopEvent.Signal();
                    IsStopped = true;
                }
                else
                    Trace.WriteLine(string.Format("{0} is still running",WorkItemName));
            }
        }
        public virtual void UpdateInterval(double interval)
        {
            Trace.WriteLine(string.Format("{0} update timer interval. From Interval={1} to Interval={2}.", WorkItemName, Timer.Interval,interval));
            Timer.Interval = interval;

            // Toggling the timer off and on restarts it, so the new interval is measured from now
            // rather than from the last tick.
            if(Timer.Enabled)
            {
                Timer.Stop();
                Timer.Start();
            }
        }
        public abstract void Run();
    }
}
