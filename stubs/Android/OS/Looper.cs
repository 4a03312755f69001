// Stand-in for android.os.Looper: the main thread's queue of work. The thread that prepares the
// main looper is the app's main thread, and its SynchronizationContext posts to the queue, so
// awaits come back to it as on a phone's UI thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        private readonly Queue<Action> _queue = new Queue<Action>();

        private Looper(Thread thread)
        {
            Thread = thread;
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        public static void PrepareMainLooper()
        {
            MainLooper = new Looper(Thread.CurrentThread);
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(MainLooper));
        }

        public void Post(Action action)
        {
            lock (_queue)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>
        /// Runs the queued work on the calling main thread until nothing has been queued for the
        /// quiet spell.
        /// </summary>
        public void RunUntilQuiet(TimeSpan quiet)
        {
            while (true)
            {
                Action next;
                lock (_queue)
                {
                    if (_queue.Count == 0 && !Monitor.Wait(_queue, quiet) && _queue.Count == 0)
                    {
                        return;
                    }
                    next = _queue.Dequeue();
                }
                next();
            }
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public MainThreadContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
