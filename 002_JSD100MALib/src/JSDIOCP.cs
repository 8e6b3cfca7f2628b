/*
 * Runs JSDCommand objects on a dedicated worker thread fed by a Sonic.Net ManagedIOCP queue. The
 * constructor starts MaxThreads worker threads (one) and waits for each to register with the port.
 * DispatchJSDCommand queues commands and updates counters, and each worker pulls items with a
 * one-second wait and calls SendCommand. Destroy clears the run flag, joins the workers and closes
 * the port. All fields are static, so every instance shares one port, one thread set and one set
 * of counters.
 */
using System;
using System.Linq;
using System.Threading;
using Sonic.Net;
using JSD100MALib.Model;

namespace JSD100MALib
{
    class JSDIOCP
    {
        private const int MaxThreads = 1;
        private static Thread[] _threads = new Thread[MaxThreads];
        private static ManagedIOCP _ioCP;
        private static AutoResetEvent _threadRegistered = new AutoResetEvent(false);
        private static Boolean _run = true;
        private static Int64 _ioBacklog;
        private static Int64 _ioBacklogMax;
        private static Int64 _commandsQueued;
        private static Int64 _commandsDispatched;

        public JSDIOCP()
        {
            _ioCP = new ManagedIOCP(MaxThreads);
            for (int i = 0; i < MaxThreads; ++i)
            {
                _threads[i] = new Thread(new ThreadStart(ThreadRun));
                _threads[i].Name = "IOCP Pool";
                _threads[i].Start();
                // Blocks until ThreadRun has called Register and set the event, so each thread is
                // attached to the port before the next one starts or the constructor returns.
                _threadRegistered.WaitOne();
            }
        }

        public void Destroy()
        {
            // Workers check this flag only between waits, so each Join below can take up to the
            // one-second wait timeout in ThreadRun.
            _run = false;
            for (int i = 0; i < MaxThreads; ++i)
            {
                _threads[i].Join();
                _threads[i] = null;
            }
            _ioCP.Close();
            _ioCP = null;
        }

        public void DispatchJSDCommand(JSDCommand cmd)
        {
            // After Destroy the port is null, and commands are dropped without touching the
            // counters.
            if (_ioCP != null)
            {
                _ioCP.Dispatch(cmd);
                // Keeps the high-water mark of the queue length read right after each dispatch;
                // readings of 3, 1 and 5 leave IOBacklogMax at 5.
                _ioBacklog = _ioCP.QueuedObjectCount;
                _ioBacklogMax = Math.Max(_ioBacklog, _ioBacklogMax);
                _commandsQueued++;
            }
        }

        public Int64 QueuedObjectCount
        {
            get { return _ioCP.QueuedObjectCount; }
        }

        public Int64 ActiveThreads
        {
            get
            {
                if (_ioCP == null)
                    return 0;
                return _ioCP.ActiveThreads;
            }
        }

        public Int64 IOBacklog
        {
            // Reads the live queue length from the port rather than the _ioBacklog snapshot taken
            // at dispatch, and reports 0 once the port is closed.
            get
            {
                if (_ioCP != null)
                    return _ioCP.QueuedObjectCount;

                return 0;
            }
        }

        public Int64 IOBacklogMax
        {
            get { return _ioBacklogMax; }
        }

        public Int64 CommandsQueued
        {
            get { return _commandsQueued; }
        }

        public Int64 CommandsDispatched
        {
            get { return _commandsDispatched; }
        }
        

        static void ThreadRun()
        {
            IOCPHandle ioHandle = _ioCP.Register();
            _threadRegistered.Set();      // notify constructor that a thread has been registered
            Boolean timedOut = false;
            object queued = null;
            JSDCommand cmd = null;
            while (_run)
            {
                try
                {
                    // The one-second timeout lets the loop re-check _run when nothing arrives; a
                    // null result is skipped.
                    queued = ioHandle.Wait(1000, ref timedOut);
                    // The exact type comparison means objects of any other type, including classes
                    // derived from JSDCommand, are taken off the queue and discarded.
                    if ((queued != null) && queued.GetType() == typeof(JSDCommand))
                    {
                        cmd = queued as JSDCommand;
                        _commandsDispatched++;
                        cmd.SendCommand();
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from SendCommand are posted to the data source's
                    // SynchronizationContext, so LogException runs there rather than on this
                    // worker, and the loop carries on with the next item.
                    JSDDataSource.Instance.SyncContext.Post(delegate(object state) { JSDDataSource.Instance.LogException(ex); }, null);
                }
            }
            // Detaches this thread from the port before it exits; Destroy closes the port only
            // after each worker has passed this point, because it joins them first.
            _ioCP.UnRegister();
        }

    }
}
