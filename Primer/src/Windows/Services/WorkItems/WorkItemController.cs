using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Primer.Windows.Services.WorkItems.Base;

namespace Primer.Windows.Services.WorkItems
{
    /// <summary>
    /// Coordinates starting, pausing, resuming and stopping of all work items.
    /// </summary>
    public sealed class WorkItemController
    {
        /// <summary>
        /// This is created in the static constructor, so every WorkItem shares one controller and
        /// one set of countdown events.
        /// </summary>
        private static readonly WorkItemController instance;

        public CountdownEvent PauseEvent;
        public CountdownEvent StopEvent;

        public delegate void StoppingEventHandler(object sender, EventArgs e);

        public event StoppingEventHandler Stopping;

        private void OnStopping(EventArgs e)
        {
            if (Stopping != null)
                Stopping(this, e);
        }

        static WorkItemController()
        {
            instance = new WorkItemController();
        }

        private readonly IList<WorkItem> workItems = new List<WorkItem>();
        /// <summary>
        /// This starts signaled and resets automatically, so the first WaitOne passes and each
        /// later one lets exactly one waiter through.
        /// </summary>
        internal EventWaitHandle WaitHandle = new AutoResetEvent(true);
        private Queue<WorkItem> startupWorkItems = new Queue<WorkItem>();

        private WorkItemController()
        {
        }

        /// <summary>
        /// Gets a value indicating whether no work item is currently running.
        /// </summary>
        public bool IsStopped
        {
            get { return workItems.All(wi => !wi.IsRunning); }
        }

        /// <summary>
        /// Gets the single controller instance.
        /// </summary>
        public static WorkItemController Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Signals all work items to stop.
        /// </summary>
        public void StopAll()
        {
            Trace.WriteLine("Firing stop service.");
            OnStopping(EventArgs.Empty);
        }

        /// <summary>
        /// Pauses all work items except the given one and waits until they have paused.
        /// </summary>
        public void PauseAllExcept(WorkItem workItem)
        {
            foreach (WorkItem other in workItems.Where(w => w != workItem))
                other.Pause();

            // The excluded item signals for itself, since it does not pause. The count check
            // avoids an exception when the count is already zero.
            if (workItem.workItemController.PauseEvent.CurrentCount > 0)
                workItem.workItemController.PauseEvent.Signal();

            // This blocks until every other item has paused. An item that is busy in Run, or whose
            // TryEnter failed, can hold this wait open.
            PauseEvent.Wait();
            // Reset restores the count to its initial value of 1. With 4 items, AddCount(3) brings
            // it back to 4, ready for the next round.
            PauseEvent.Reset();
            if (workItems.Count > 1)
                PauseEvent.AddCount(workItems.Count - 1);
        }

        /// <summary>
        /// Resumes all work items except the given one.
        /// </summary>
        public void ResumeAllExcept(WorkItem workItem)
        {
            foreach (WorkItem other in workItems.Where(w => w != workItem))
                other.Resume();
        }

        /// <summary>
        /// Adds a work item, optionally running it once on startup.
        /// </summary>
        public void AddWorkItem(WorkItem workItem, bool runOnStartUp = false)
        {
            // The counts grow by one per item, so each CountdownEvent's initial count equals the
            // number of items. The first item creates the event with a count of 1, and an item
            // added once a count has reached zero starts it again at 1.
            SetUpCounterEvents();
            workItems.Add(workItem);

            if (runOnStartUp)
                startupWorkItems.Enqueue(workItem);
        }

        /// <summary>
        /// Removes a work item.
        /// </summary>
        public void RemoveWorkItem(WorkItem workItem)
        {
            // The removed item's share of the count is consumed here so that a later Wait is not
            // left one signal short. Signal throws if the count is already zero.
            if (!workItem.IsPausing)
                workItem.workItemController.PauseEvent.Signal();

            if (!workItem.IsStopping)
                workItem.workItemController.StopEvent.Signal();

            workItems.Remove(workItem);
            Stopping -= workItem.StopService;
        }

        /// <summary>
        /// Runs the startup work items once and then starts all work items.
        /// </summary>
        public void StartAll()
        {
            // Startup items run synchronously and in the order they were added, before any timer
            // is enabled.
            while (startupWorkItems.Count > 0)
                startupWorkItems.Dequeue().Run();

            foreach (WorkItem workItem in workItems)
                workItem.Start();
        }

        private void SetUpCounterEvents()
        {
            if (PauseEvent == null)
                PauseEvent = new CountdownEvent(1);
            else if (!PauseEvent.TryAddCount())
                PauseEvent.Reset(1);

            if (StopEvent == null)
                StopEvent = new CountdownEvent(1);
            else if (!StopEvent.TryAddCount())
                StopEvent.Reset(1);
        }
    }
}
