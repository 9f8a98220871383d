/*
 * Runs timer-driven work items through the process-wide work item controller. The tests check
 * starting, pausing all but one item, resuming, stopping, and the controller's pause and stop
 * countdown events. Test items count their runs and take a static gate lock on each tick, so a
 * test can hold ticks off while it stops the controller. Since the controller is a single shared
 * instance, each test removes its items and clears both events in finally, so counts do not carry
 * into the next test.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using Primer.Windows.Services.WorkItems;
using Primer.Windows.Services.WorkItems.Base;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The work item controller running, pausing, resuming and stopping timer work items.
	/// </summary>
	public class PrimerWorkItemsTests
	{
		/// <summary>
		/// Counts its runs; a tick runs only under the gate, so the test can hold ticks off.
		/// </summary>
		private class CountingItem : WorkItem
		{
			/// <summary>
			/// One lock shared by every counting item, so holding it keeps all ticks from running
			/// at once.
			/// </summary>
			public static readonly object Gate = new object();
			/// <summary>
			/// A field, so Interlocked.Increment can take it by reference while ticks arrive on
			/// pool threads.
			/// </summary>
			public int Runs;

			public CountingItem(string name, double interval) : base(interval, "user", "connection")
			{
				WorkItemName = name;
			}

			public bool TimerEnabled
			{
				get { return Timer.Enabled; }
			}

			protected override void OnTimer_Elapsed(object sender, ElapsedEventArgs e)
			{
				lock (Gate)
				{
					// A tick that fires after the timer was turned off is dropped here, so pause
					// and stop are not followed by one more run.
					if (!Timer.Enabled)
					{
						return;
					}
					// IsRunning is set around Run so callers can see an item is in the middle of a
					// run, as the busy-item test relies on.
					IsRunning = true;
					Run();
					IsRunning = false;
				}
			}

			public override void Run()
			{
				Interlocked.Increment(ref Runs);
			}
		}

		[Fact]
		public void ControllerRunsPausesAllButOneResumesAndStops()
		{
			WorkItemController controller = WorkItemController.Instance;
			// A 10 ms interval for the item that keeps running, and one minute for the others so
			// they do not tick during the test.
			CountingItem exclusive = new CountingItem("exclusive", 10);
			CountingItem[] others = { new CountingItem("second", 60000), new CountingItem("third", 60000) };
			controller.AddWorkItem(exclusive, true);
			foreach (CountingItem item in others)
			{
				controller.AddWorkItem(item);
			}
			try
			{
				controller.StartAll();
				// Right after StartAll the exclusive item already counts a run, and the others
				// count none.
				Assert.True(exclusive.Runs >= 1 && others.All(i => i.Runs == 0));
				Assert.True(exclusive.TimerEnabled && others.All(i => i.TimerEnabled));

				// Returns once every other item has paused (waited for at most 5 s, not for ever).
				Assert.True(System.Threading.Tasks.Task.Run(() => controller.PauseAllExcept(exclusive)).Wait(5000));
				Assert.True(others.All(i => i.IsPausing && !i.TimerEnabled));
				int runs = exclusive.Runs;
				// More than two further runs show the exclusive item keeps ticking while the
				// others are paused.
				SpinWait.SpinUntil(() => exclusive.Runs > runs + 2, 5000);
				Assert.True(exclusive.Runs > runs + 2);

				controller.ResumeAllExcept(exclusive);
				Assert.True(others.All(i => !i.IsPausing && i.TimerEnabled));

				// Holding the gate keeps ticks out while StopAll turns the timers off, and ticks
				// let through afterwards find their timer off and return.
				lock (CountingItem.Gate)
				{
					controller.StopAll();
				}
				Assert.True(controller.IsStopped);
				// StopEvent is set once its count reaches zero, after one signal for each stopped
				// item.
				Assert.True(controller.StopEvent.IsSet);
				Assert.True(others.Concat(new[] { exclusive }).All(i => i.IsStopped && !i.TimerEnabled));
			}
			finally
			{
				StopAndRemove(others.Concat(new[] { exclusive }).ToArray());
			}
		}

		/// <summary>
		/// Stays inside Run, from its first tick, until let go.
		/// </summary>
		private class BusyItem : CountingItem
		{
			/// <summary>
			/// Blocks Run until the test sets it, so the item stays running.
			/// </summary>
			public readonly ManualResetEventSlim Go = new ManualResetEventSlim();

			/// <summary>
			/// A 50 ms interval brings the first tick soon after start.
			/// </summary>
			public BusyItem(string name) : base(name, 50)
			{
			}

			public override void Run()
			{
				base.Run();
				Go.Wait();
			}
		}

		/// <summary>
		/// Adds the items to the controller and starts them all.
		/// </summary>
		private static WorkItemController StartAll(params CountingItem[] items)
		{
			WorkItemController controller = WorkItemController.Instance;
			foreach (CountingItem item in items)
			{
				controller.AddWorkItem(item);
			}
			controller.StartAll();
			return controller;
		}

		/// <summary>
		/// Stops all and removes the items, leaving the controller without counts for the next test.
		/// </summary>
		private static void StopAndRemove(params CountingItem[] items)
		{
			WorkItemController controller = WorkItemController.Instance;
			controller.StopAll();
			foreach (CountingItem item in items)
			{
				controller.RemoveWorkItem(item);
			}
			// Clearing both events lets the next AddWorkItem start fresh counts, as the last test
			// checks.
			controller.PauseEvent = null;
			controller.StopEvent = null;
		}

		[Fact]
		public void ItemStoppedAloneOrRemovedIsNotSignalledAgainByStopAll()
		{
			CountingItem removed = new CountingItem("removed", 60000);
			CountingItem[] kept = { new CountingItem("first", 60000), new CountingItem("second", 60000), new CountingItem("third", 60000) };
			WorkItemController controller = StartAll(kept.Concat(new[] { removed }).ToArray());
			try
			{
				// One item is stopped on its own and another removed before StopAll, yet StopEvent
				// still ends set.
				kept[0].Stop();
				controller.RemoveWorkItem(removed);
				controller.StopAll();
				Assert.True(controller.StopEvent.IsSet);
				// The removed item is no longer in the controller, so StopAll leaves it running.
				Assert.True(kept.All(i => i.IsStopped) && !removed.IsStopped);
			}
			finally
			{
				StopAndRemove(kept);
			}
		}

		[Fact]
		public void ItemPausedTwiceIsCountedOnce()
		{
			CountingItem exclusive = new CountingItem("exclusive", 60000);
			CountingItem twice = new CountingItem("twice", 60000);
			BusyItem busy = new BusyItem("busy");
			WorkItemController controller = StartAll(exclusive, twice, busy);
			try
			{
				// Waits until the busy item is inside Run, so PauseAllExcept meets an item that
				// cannot pause yet.
				Assert.True(SpinWait.SpinUntil(() => busy.IsRunning, 5000));
				// This item is paused here and again by PauseAllExcept. The pause wait must still
				// end only once the busy item has paused, which the 500 ms check below relies on.
				twice.Pause();
				System.Threading.Tasks.Task pausing = System.Threading.Tasks.Task.Run(() => controller.PauseAllExcept(exclusive));
				// Waits for the busy item, which pauses once its Run is done.
				Assert.False(pausing.Wait(500));
				busy.Go.Set();
				Assert.True(SpinWait.SpinUntil(() => !busy.IsRunning, 5000));
				// Pausing the busy item after its Run has returned gives the last signal the
				// controller waits for.
				busy.Pause();
				Assert.True(pausing.Wait(5000));
			}
			finally
			{
				// Set again in case an assertion failed earlier, so Run does not block the stop.
				busy.Go.Set();
				StopAndRemove(exclusive, twice, busy);
			}
		}

		[Fact]
		public void ItemPausedWhileAnotherHoldsTheLockStillSignals()
		{
			CountingItem exclusive = new CountingItem("exclusive", 60000);
			CountingItem waiting = new CountingItem("waiting", 60000);
			WorkItemController controller = StartAll(exclusive, waiting);
			// The lock is a private static field shared by every WorkItem, read through reflection
			// so the test can hold it.
			object lockObj = typeof(WorkItem).GetField("lockObj", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			try
			{
				System.Threading.Tasks.Task pausing;
				// Another item's Pause holds the shared lock while this one pauses.
				lock (lockObj)
				{
					pausing = System.Threading.Tasks.Task.Run(() => controller.PauseAllExcept(exclusive));
					Assert.True(SpinWait.SpinUntil(() => waiting.IsPausing, 5000));
					// The lock stays held for a while after the item has entered its pause, so its
					// signal comes while the lock is taken elsewhere.
					Thread.Sleep(200);
				}
				// Once the lock is let go the pause completes, showing the signal was not lost.
				Assert.True(pausing.Wait(5000));
			}
			finally
			{
				StopAndRemove(exclusive, waiting);
			}
		}

		[Fact]
		public void ItemAddedAfterAllWereRemovedIsCounted()
		{
			WorkItemController controller = WorkItemController.Instance;
			CountingItem removed = new CountingItem("removed", 60000), added = new CountingItem("added", 60000);
			controller.AddWorkItem(removed);
			// Removing the only item brings the counts to zero. A CountdownEvent at zero refuses
			// AddCount, so the next add has to give events with a count of one.
			controller.RemoveWorkItem(removed);
			try
			{
				controller.AddWorkItem(added);
				Assert.Equal(1, controller.PauseEvent.CurrentCount);
				Assert.Equal(1, controller.StopEvent.CurrentCount);
			}
			finally
			{
				StopAndRemove(added);
			}
		}
	}
}
