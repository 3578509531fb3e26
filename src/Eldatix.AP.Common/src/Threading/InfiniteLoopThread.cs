/*
 * Runs an action repeatedly on a dedicated thread, waiting sleepDuration before each run, until
 * the object is disposed. Start begins the loop. Dispose sets the exit flag and signals the event,
 * so a waiting thread wakes at once instead of finishing its sleep.
 */
using System;
using System.Threading;

namespace Eldatix.AP.Common.Threading
{
    public class InfiniteLoopThread : Disposable
    {
        private readonly TimeSpan sleepDuration;
        private readonly Action action;
        private readonly Thread thread;

        private volatile bool exitThreadCommand;
        private readonly AutoResetEvent controlEvent;

        public InfiniteLoopThread(TimeSpan sleepDuration, Action action)
        {
            this.sleepDuration = sleepDuration;
            this.action = action;
            controlEvent = new AutoResetEvent(false);
            exitThreadCommand = false;
            thread = new Thread(RunInfiniteLoop);
        }

        public void Start()
        {
            thread.Start();
        }

        private void Exit()
        {
            exitThreadCommand = true;
            controlEvent.Set();
            // Waits up to five seconds for the loop to end, because an action already running
            // isn't interrupted; only after that is the thread aborted.
            if (!thread.Join(5000))
            {
                thread.Abort();
                thread.Join(5000);
            }
        }

        private void RunInfiniteLoop()
        {
            while (true)
            {
                try
                {
                    // The first run happens one sleepDuration after Start, not immediately.
                    controlEvent.WaitOne(sleepDuration);
                    if (exitThreadCommand)
                    {
                        break;
                    }

                    // Exceptions from the action are swallowed, so one failure doesn't end the
                    // loop.
                    action();
                }
                catch (Exception)
                {
                }
            }
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            Exit();
        }
    }
}
