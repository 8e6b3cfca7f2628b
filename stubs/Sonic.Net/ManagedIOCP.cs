// A stand-in for the outside library Sonic.Net (a managed I/O completion port), which no package
// registry serves. Written from the project's callers (002_JSD100MALib/src/JSDIOCP.cs): only the
// members they use. Objects handed to Dispatch wait in a queue until a registered thread takes
// them with IOCPHandle.Wait; at most concurrentThreads registered threads hold an object at once.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Sonic.Net
{
    public class ManagedIOCP
    {
        private readonly object _lock = new object();
        private readonly Queue<object> _queue = new Queue<object>();
        private readonly Dictionary<Thread, IOCPHandle> _handles = new Dictionary<Thread, IOCPHandle>();
        private readonly int _concurrentThreads;
        private int _activeThreads;
        private bool _closed;

        public ManagedIOCP(int concurrentThreads)
        {
            _concurrentThreads = concurrentThreads;
        }

        /// <summary>
        /// Registers the calling thread; a thread registered twice gets its first handle back.
        /// </summary>
        public IOCPHandle Register()
        {
            lock (_lock)
            {
                IOCPHandle handle;
                if (!_handles.TryGetValue(Thread.CurrentThread, out handle))
                {
                    handle = new IOCPHandle(this);
                    _handles.Add(Thread.CurrentThread, handle);
                }
                return handle;
            }
        }

        /// <summary>
        /// Unregisters the calling thread.
        /// </summary>
        public void UnRegister()
        {
            lock (_lock)
            {
                IOCPHandle handle;
                if (_handles.TryGetValue(Thread.CurrentThread, out handle))
                {
                    SetInactive(handle);
                    _handles.Remove(Thread.CurrentThread);
                }
            }
        }

        public void Dispatch(object obj)
        {
            lock (_lock)
            {
                _queue.Enqueue(obj);
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Drops what is still queued and wakes every waiting thread, whose Wait returns null.
        /// </summary>
        public void Close()
        {
            lock (_lock)
            {
                _closed = true;
                _queue.Clear();
                Monitor.PulseAll(_lock);
            }
        }

        public long QueuedObjectCount
        {
            get { lock (_lock) { return _queue.Count; } }
        }

        /// <summary>
        /// Registered threads that hold an object taken by Wait and have not called Wait again.
        /// </summary>
        public int ActiveThreads
        {
            get { lock (_lock) { return _activeThreads; } }
        }

        internal object Wait(IOCPHandle handle, int timeoutMs, ref bool timedOut)
        {
            Stopwatch watch = Stopwatch.StartNew();
            lock (_lock)
            {
                // Calling Wait again means the object taken last time is done.
                SetInactive(handle);
                timedOut = false;
                while (!_closed && (_queue.Count == 0 || _activeThreads >= _concurrentThreads))
                {
                    int remaining = Timeout.Infinite;
                    if (timeoutMs != Timeout.Infinite)
                    {
                        remaining = timeoutMs - (int)watch.ElapsedMilliseconds;
                        if (remaining <= 0)
                        {
                            timedOut = true;
                            return null;
                        }
                    }
                    Monitor.Wait(_lock, remaining);
                }
                if (_closed)
                    return null;

                handle.Active = true;
                _activeThreads++;
                return _queue.Dequeue();
            }
        }

        private void SetInactive(IOCPHandle handle)
        {
            if (handle.Active)
            {
                handle.Active = false;
                _activeThreads--;
                Monitor.PulseAll(_lock);
            }
        }
    }

    /// <summary>
    /// A registered thread's hold on the port.
    /// </summary>
    public class IOCPHandle
    {
        private readonly ManagedIOCP _port;

        internal IOCPHandle(ManagedIOCP port)
        {
            _port = port;
        }

        internal bool Active { get; set; }

        /// <summary>
        /// Blocks until an object is dispatched or timeoutMs passes; on time-out returns null and
        /// sets timedOut.
        /// </summary>
        public object Wait(int timeoutMs, ref bool timedOut)
        {
            return _port.Wait(this, timeoutMs, ref timedOut);
        }
    }
}
