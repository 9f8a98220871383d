/*
 * Tracks how many activities are in progress so that a shutdown can wait for them. Enter counts
 * one in, or refuses once Terminate has run, and each successful Enter needs one matching Leave.
 * Terminate then blocks until the last Leave signals the event.
 */
using System;
using System.Threading;

namespace IS.BizTalk.Adapters.LDAP
{
    public class ControlledTermination : IDisposable
    {
        private AutoResetEvent e = new AutoResetEvent(false);

        private int activityCount = 0;
        private bool terminate = false;

        public bool Enter()
        {
            lock (this)
            {
                if (this.terminate) return false;
                this.activityCount++;
            }
            return true;
        }

        public void Leave()
        {
            lock (this)
            {
                this.activityCount--;
                if (this.activityCount == 0 && this.terminate)
                    this.e.Set();
            }
        }

        public void Terminate()
        {
            bool wait = true;
            lock (this)
            {
                this.terminate = true;
                // The decision is made under the lock. A Leave that later drops the count to zero
                // sees the flag and sets the event, which stays signalled until WaitOne takes it.
                wait = this.activityCount != 0;
            }
            if (wait)
                this.e.WaitOne();
        }

        public bool TerminateCalled
        {
            get
            {
                lock (this)
                {
                    return this.terminate;
                }
            }
        }

        public void Dispose()
        {
            this.e.Dispose();
        }
    }
}
