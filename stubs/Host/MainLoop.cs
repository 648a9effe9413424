// Part of the text host that stands in for the Android platform: the UI thread's main loop. Work
// posted to it (awaits resuming, BeginInvokeOnMainThread, timers) runs one item at a time on the
// thread that runs the loop, as on the phone's UI thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace BRARITOR.Syvelix.Host
{
    sealed class MainLoop : SynchronizationContext
    {
        sealed class LoopTimer
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(100);
        static readonly TimeSpan Longest = TimeSpan.FromSeconds(60);

        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<LoopTimer> timers = new List<LoopTimer>();
        readonly int threadId = Environment.CurrentManagedThreadId;
        int operations;

        // Called after each piece of work, so the renderer sees navigation as it happens.
        public Action AfterWork;

        // Where an exception that no code of the app caught is reported.
        public Action<Exception> Unhandled;

        public bool IsLoopThread => Environment.CurrentManagedThreadId == threadId;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(queue);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsLoopThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        // Async void methods (the app's commands and event handlers) report their start and end.
        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (queue)
            {
                timers.Add(new LoopTimer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback });
                Monitor.PulseAll(queue);
            }
        }

        bool Busy => queue.Count > 0 || Volatile.Read(ref operations) > 0 || HttpWatch.InFlight > 0;

        // Runs work until none is queued or under way for a short while.
        public void RunUntilIdle()
        {
            var stop = DateTime.UtcNow + Longest;
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < stop)
            {
                if (RunOne(Quiet) || Busy)
                    quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince >= Quiet)
                    return;
            }
        }

        // Runs everything, timers included, for the given time.
        public void RunFor(TimeSpan time)
        {
            var stop = DateTime.UtcNow + time;
            for (var left = time; left > TimeSpan.Zero; left = stop - DateTime.UtcNow)
                RunOne(left);
        }

        // Runs one piece of work, waiting at most the given time for one; says whether one ran.
        bool RunOne(TimeSpan wait)
        {
            (SendOrPostCallback, object) work;
            lock (queue)
            {
                var until = DateTime.UtcNow + wait;
                while (queue.Count == 0)
                {
                    var now = DateTime.UtcNow;
                    foreach (var timer in timers.ToArray())
                    {
                        if (timer.Due > now)
                            continue;
                        timers.Remove(timer);
                        queue.Enqueue((_ => { if (timer.Callback()) StartTimer(timer.Interval, timer.Callback); }, null));
                    }
                    if (queue.Count > 0)
                        break;
                    var next = until;
                    foreach (var timer in timers)
                        if (timer.Due < next)
                            next = timer.Due;
                    if (next <= now)
                        return false;
                    Monitor.Wait(queue, next - now);
                }
                work = queue.Dequeue();
            }
            try
            {
                work.Item1(work.Item2);
            }
            catch (Exception e)
            {
                Unhandled?.Invoke(e);
            }
            AfterWork?.Invoke();
            return true;
        }
    }

    // Counts the HTTP requests under way, so that the loop does not count as idle while one is.
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;
        static IDisposable subscription;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start() => subscription = subscription ?? DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
