/*
 * Wraps ReaderWriterLock so a caller can hold a read or write lock with a using block, because
 * disposing the returned object releases it. A thread that already holds a strong enough lock gets
 * a disposer that does nothing. A write request from a thread holding a read lock upgrades it and
 * downgrades again on dispose.
 */
using System;
using System.Threading;

namespace Zalnodor.Utility {
    public class ReadWriteLock {
        private ReaderWriterLock oLock = new ReaderWriterLock();

        public IDisposable ReadLock() {
            if (oLock.IsReaderLockHeld || oLock.IsWriterLockHeld) {
                return new InstantDisposer(nop);
            }
            // A timeout of -1 waits without limit.
            oLock.AcquireReaderLock(-1);
            return new InstantDisposer(this.releaseReaderLock);
        }

        public IDisposable WriteLock() {
            if (oLock.IsWriterLockHeld) {
                return new InstantDisposer(nop);
            }
            if (oLock.IsReaderLockHeld) {
                // Upgrading gives up the reader lock before taking the writer lock, so another
                // writer may get in between. The cookie restores the reader lock on dispose.
                var cookie = oLock.UpgradeToWriterLock(-1);

                var fn = new SubDelegate(delegate() { oLock.DowngradeFromWriterLock(ref cookie); });

                return new InstantDisposer(fn);
            }
            oLock.AcquireWriterLock(-1);
            return new InstantDisposer(this.releaseWriterLock);
        }

        private static void nop(){
        }
        
        void releaseReaderLock() {
            oLock.ReleaseReaderLock();
        }
        
        void releaseWriterLock() {
            oLock.ReleaseWriterLock();
        }
    }
}
