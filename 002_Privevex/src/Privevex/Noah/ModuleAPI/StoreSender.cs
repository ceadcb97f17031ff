/*
 * Hands events from callers to one background thread that publishes them through the
 * EventPublisher in arrival order. AddEvent enqueues under a lock and signals an auto-reset event.
 * The thread takes one item at a time and sleeps on the event when the queue is empty. A null
 * entry ends the thread, and Dispose uses this to stop it once earlier events are published.
 */
using System;
using System.Collections.Generic;
using log4net;
using Privevex.Noah.ClientIF;
using System.Threading;
using Privevex.Noah.Modules;

namespace Privevex.Noah.ModuleAPI
{
    class StoreSender : IDisposable
    {
        private readonly ILog _Log = LogManager.GetLogger(typeof(StoreSender));
        private readonly object _LockThis = new object();
        private readonly Queue<INCEventArgs> _StockedNCEvent = new Queue<INCEventArgs>();
        /// <summary>
        /// Because this is auto-reset, a Set made while the thread is busy stays signalled, so the
        /// next WaitOne returns at once and no queued event waits unseen.
        /// </summary>
        private AutoResetEvent WaitEvent = new AutoResetEvent(false);
        Thread _Thread;
        EventPublisher eventPublisher;

        public StoreSender(EventPublisher publisher)
        {
            try
            {
                if (_Log.IsDebugEnabled) _Log.DebugFormat("{0} called", System.Reflection.MethodBase.GetCurrentMethod().Name);
                eventPublisher = publisher;
                // スレッド起動
                var thread = new Thread(new ThreadStart(sThreadProc));
                // As a background thread, it does not keep the process alive.
                thread.IsBackground = true;
                thread.Name = string.Format("Thread-{0}", Thread.CurrentThread.ManagedThreadId);
                _Thread = thread;

                thread.Start();
            }
            finally
            {
                if (_Log.IsDebugEnabled) _Log.DebugFormat("{0} finished", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        public void AddEvent(INCEventArgs ev)
        {
            lock (_LockThis)
            {
                _StockedNCEvent.Enqueue(ev);
            }
            // イベント処理
            WaitEvent.Set();
        }

        /// <summary>
        /// 転送専用スレッド
        /// </summary>
        private void sThreadProc()
        {
            INCEventArgs ev = null;
            while (true)
            {
                ev = null;
                lock (_LockThis)
                {
                    if (_StockedNCEvent.Count > 0)
                    {
                        ev = _StockedNCEvent.Dequeue();
                        // A null item is the stop marker from Dispose, and every event queued
                        // before it has already been published.
                        if (ev == null) return;
                    }
                }

                // Publishing happens outside the lock, so AddEvent callers are not blocked by a
                // slow publisher.
                if (ev == null)
                {
                    // イベント待ち
                    WaitEvent.WaitOne();
                }
                else
                {
                    // ブロードキャスト
                    eventPublisher.Publish(ev);
                }
            }
        }

        #region IDisposable

        public void Dispose()
        {
            try
            {
                if (_Log.IsDebugEnabled) _Log.DebugFormat("{0} called", System.Reflection.MethodBase.GetCurrentMethod().Name);
                // The null stop marker is queued first, so Join returns only after pending events
                // are published, and only then is the wait handle closed.
                AddEvent(null);
                _Thread.Join();
                WaitEvent.Close();
            }
            finally
            {
                if (_Log.IsDebugEnabled) _Log.DebugFormat("{0} finished", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion IDisposable
    }
}
