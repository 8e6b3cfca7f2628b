using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using JSD100MALib;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    /// <summary>
    /// JSDIOCP is internal, so it is reached by reflection.
    /// </summary>
    public class JSDIOCPTests
    {
        [Fact]
        public void DispatchedCommandIsTakenByTheWorkerAndDestroyStopsIt()
        {
            Type iocpType = typeof(JSDCommand).Assembly.GetType("JSD100MALib.JSDIOCP");
            object iocp = Activator.CreateInstance(iocpType);
            // A connection that is not connected makes SendCommand return at once. Its constructor
            // takes an Auditorium, which does not load under Mono, so it is left unrun.
            Connection connection = (Connection)FormatterServices.GetUninitializedObject(typeof(Connection));

            iocpType.GetMethod("DispatchJSDCommand").Invoke(iocp, new object[] { new JSDCommand(connection, "jsd100.sys.ip") });

            Stopwatch watch = Stopwatch.StartNew();
            while ((long)iocpType.GetProperty("CommandsDispatched").GetValue(iocp) < 1 && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(10);
            long dispatched = (long)iocpType.GetProperty("CommandsDispatched").GetValue(iocp);
            long backlog = (long)iocpType.GetProperty("IOBacklog").GetValue(iocp);
            // Returns only once the worker has left its loop.
            iocpType.GetMethod("Destroy").Invoke(iocp, null);

            Assert.Equal(1L, dispatched);
            Assert.Equal(0L, backlog);
        }
    }
}
