// Part of the phone platform stand-in: the phone's main (UI) thread, a loop that runs the work
// posted to its SynchronizationContext one item after the other.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace PlatformStandIn
{
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public Thread Thread { get; private set; }

        public bool IsCurrent => Thread.CurrentThread == Thread;

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Work posted after Quit is dropped: the app is gone.</summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                _queue.Add(() => d(state));
            }
            catch (InvalidOperationException)
            {
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }

        /// <summary>Runs the loop on the calling thread until Quit. An exception that escapes a
        /// work item (an async void handler, say) is written to standard error, as a crash report.</summary>
        public void Run()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"[crash] {e}");
                }
            }
        }

        public void Quit() => _queue.CompleteAdding();
    }
}
