// Part of the Android stand-in: the app's one UI thread and its message queue (RunOnUiThread, await continuations, delayed messages).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Runtime
{
    internal static class UiThread
    {
        private class Message
        {
            public DateTime Due;
            public long Seq;
            public Action Action;
        }

        private static readonly object Gate = new object();
        private static readonly List<Message> Queue = new List<Message>();
        private static long _seq;
        private static Thread _thread;
        private static bool _running;

        /// <summary>Set when the app has crashed: nothing more runs.</summary>
        internal static bool Stopped;

        internal static bool IsCurrent => Thread.CurrentThread == _thread;

        internal static void Start()
        {
            if (_thread != null)
                return;
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        internal static void Post(Action action, int delayMs = 0)
        {
            lock (Gate)
            {
                if (Stopped)
                    return;
                var message = new Message { Due = DateTime.UtcNow.AddMilliseconds(delayMs), Seq = _seq++, Action = action };
                var i = Queue.Count;
                while (i > 0 && Queue[i - 1].Due > message.Due)
                    i--;
                Queue.Insert(i, message);
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>Runs at once on the UI thread, else posts to it (Activity.RunOnUiThread).</summary>
        internal static void Run(Action action)
        {
            if (IsCurrent)
                action();
            else
                Post(action);
        }

        /// <summary>Runs the action on the UI thread after what is queued now, and waits for it (once the app has stopped, at once). A HostException comes back to the caller; any other exception is the app's crash.</summary>
        internal static void Invoke(Action action)
        {
            if (IsCurrent || Stopped)
            {
                action();
                return;
            }
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (HostException e)
                    {
                        failure = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                while (!done.Wait(100))
                {
                    if (Stopped)
                        return;
                }
            }
            if (failure != null)
                throw new HostException(failure.Message);
        }

        /// <summary>True when nothing runs on the UI thread and no message is due within the horizon.</summary>
        internal static bool IsIdle(TimeSpan horizon)
        {
            lock (Gate)
                return !_running && (Queue.Count == 0 || Queue[0].Due > DateTime.UtcNow + horizon);
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            while (true)
            {
                Message next;
                lock (Gate)
                {
                    while (Queue.Count == 0 || Queue[0].Due > DateTime.UtcNow || Stopped)
                    {
                        var wait = Queue.Count == 0 || Stopped ? 1000 : (int)Math.Max(1, (Queue[0].Due - DateTime.UtcNow).TotalMilliseconds);
                        Monitor.Wait(Gate, wait);
                    }
                    next = Queue[0];
                    Queue.RemoveAt(0);
                    _running = true;
                }
                try
                {
                    next.Action();
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                finally
                {
                    lock (Gate)
                        _running = false;
                }
            }
        }

        /// <summary>An uncaught exception on the UI thread stops the app, as on a phone.</summary>
        internal static void Crash(Exception e)
        {
            var report = "FATAL EXCEPTION on the UI thread, the app has stopped: " + e;
            Android.App.Activity.Running.Clear();
            Android.App.Dialog.Open.Clear();
            lock (Gate)
            {
                Stopped = true;
                Queue.Clear();
            }
            Host.Event(report);
        }

        private class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsCurrent)
                    d(state);
                else
                    Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>A host command that cannot be done (no such view, no dialog open...).</summary>
    public class HostException : Exception
    {
        public HostException(string message) : base(message)
        {
        }
    }
}
