// Stand-in for the phone (Android device): the UI thread, one dedicated thread running a message loop
// with its own SynchronizationContext, so awaits in the app continue on it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace AndroidDevice
{
    sealed class UiThread : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        readonly Action<Exception> onError;

        public UiThread(Action<Exception> onError)
        {
            this.onError = onError;
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // An exception from queued work goes to onError and the loop keeps running,
                    // whereas on Android an uncaught exception on the main thread ends the app.
                    onError(ex);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!queue.IsAddingCompleted)
            {
                try
                {
                    queue.Add(() => d(state));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action) => Post(_ => action(), null);

        public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        // Runs the function on the UI thread and waits for it; its exception is thrown to the caller.
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                while (!done.Wait(100))
                {
                    if (queue.IsAddingCompleted)
                        throw new ObjectDisposedException("phone");
                }
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Dispose()
        {
            queue.CompleteAdding();
        }
    }
}
