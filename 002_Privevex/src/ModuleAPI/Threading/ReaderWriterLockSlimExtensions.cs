/*
 * Extension methods that take a read, write or upgradeable read lock on a ReaderWriterLockSlim
 * within a shared timeout and return an IDisposable that exits that same lock mode. Callers are
 * meant to wrap the returned object in a using block so the lock is released on leaving it. The
 * timeout is read once, in the static constructor, from the ReadWriteTimeOut app setting.
 */
using System;
using System.Configuration;
using System.Threading;
using log4net;

namespace ModuleAPI.Threading
{
    internal static class ReaderWriterLockSlimExtensions
    {
        private static readonly ILog Log;
        private static readonly int LockTimeout;

        static ReaderWriterLockSlimExtensions()
        {
            Log = LogManager.GetLogger(typeof (ReaderWriterLockSlimExtensions));
            // Default of 15000 ms, kept when the setting is absent or cannot be parsed.
            LockTimeout = 15000;
            try
            {
                var setting = ConfigurationManager.AppSettings["ReadWriteTimeOut"];
                if (setting != null)
                {
                    if (Log.IsInfoEnabled)
                        Log.InfoFormat("time-out in milliseconds om share lock: {0}", setting);
                    // A non-numeric value makes Convert throw; the catch below logs it and
                    // LockTimeout stays at 15000.
                    LockTimeout = System.Convert.ToInt32(setting);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public static IDisposable ReadLock(this ReaderWriterLockSlim readerWriterLock)
        {
            // On timeout nothing was acquired, so an exception is thrown rather than returning a
            // releaser that would exit a lock not held.
            if (readerWriterLock.TryEnterReadLock(LockTimeout)) 
                return new LockReleaser(readerWriterLock.ExitReadLock);
            throw new TimeoutException(string.Format("TryEnterReadLock, timeout {0}", LockTimeout));
        }

        public static IDisposable WriteLock(this ReaderWriterLockSlim readerWriterLock)
        {
            if (readerWriterLock.TryEnterWriteLock(LockTimeout))
                return new LockReleaser(readerWriterLock.ExitWriteLock);
            throw new TimeoutException(string.Format("TryEnterWriteLock, timeout {0}", LockTimeout));
        }

        public static IDisposable UpgradeableReadLock(this ReaderWriterLockSlim readerWriterLock)
        {
            if (readerWriterLock.TryEnterUpgradeableReadLock(LockTimeout))
                return new LockReleaser(readerWriterLock.ExitUpgradeableReadLock);
            throw new TimeoutException(string.Format("TryEnterUpgradeableReadLock, timeout {0}", LockTimeout));
        }

        /// <summary>
        /// Wraps the exit method of the lock instance, so disposing releases exactly the mode that
        /// was entered.
        /// </summary>
        private sealed class LockReleaser : IDisposable
        {
            private readonly Action release;

            public LockReleaser(Action releaseAction)
            {
                release = releaseAction;
            }

            public void Dispose()
            {
                release();
            }
        }
    }
}
