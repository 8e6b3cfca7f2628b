/*
 * Tests NetDevice's socket read and the equality rule of CompareNetIPDevices. Devices get their
 * private fields by reflection through Device and Set. One test expects Read to give up with a
 * JSDIOException within five seconds on a loopback socket whose server end is already closed. The
 * other compares devices by host name and resolved address.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    /// <summary>
    /// NetDevice's public constructor reads its settings from JSDDataSource.Instance, which needs
    /// WPF, so devices are made with the parameterless one and given their fields.
    /// </summary>
    public class NetDeviceTests
    {
        private static NetDevice Device(string address, UriHostNameType type, string resolved)
        {
            // The true argument lets Activator use the non-public parameterless constructor.
            NetDevice device = (NetDevice)Activator.CreateInstance(typeof(NetDevice), true);
            Set(device, "_address", address);
            Set(device, "_addressType", type);
            Set(device, "_resolvedAddress", resolved);
            return device;
        }

        private static void Set(NetDevice device, string field, object value)
        {
            typeof(NetDevice).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, value);
        }

        [Fact]
        public async Task ReadFailsAfterItsRetriesWhenTheUnitClosesTheConnection()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sock.Connect((IPEndPoint)listener.LocalEndpoint);
            // Accepting the connection and closing the server side at once leaves sock connected
            // to a peer that has already closed.
            listener.AcceptSocket().Close();
            NetDevice device = Device("127.0.0.1", UriHostNameType.IPv4, null);
            Set(device, "_sock", sock);
            Set(device, "_readTimeout", 50);
            // A 50 ms timeout and two retries keep the failing read short.
            Set(device, "_retryCount", 2);
            MethodInfo read = typeof(NetDevice).GetMethod("Read", BindingFlags.NonPublic | BindingFlags.Instance);

            Task<Exception> reading = Task.Run(() => Record.Exception(() => read.Invoke(device, new object[] { null })));

            Assert.Same(reading, await Task.WhenAny(reading, Task.Delay(5000)));
            // Invoke wraps whatever Read throws in a TargetInvocationException, so the
            // JSDIOException is its InnerException.
            Assert.IsType<JSDIOException>((await reading).InnerException);
            sock.Close();
            listener.Stop();
        }

        [Fact]
        public void HostNameDeviceEqualsTheAddressItResolvesToAndUnresolvedNamesDiffer()
        {
            CompareNetIPDevices comparer = new CompareNetIPDevices();
            NetDevice named = Device("unit1.example", UriHostNameType.Dns, "10.0.0.7");
            NetDevice byAddress = Device("10.0.0.7", UriHostNameType.IPv4, null);

            // The name and the address compare equal in both orders through the resolved address,
            // while two unresolved DNS names with different text compare unequal.
            Assert.True(comparer.Equals(named, byAddress));
            Assert.True(comparer.Equals(byAddress, named));
            Assert.False(comparer.Equals(Device("unit1.example", UriHostNameType.Dns, null), Device("unit2.example", UriHostNameType.Dns, null)));
        }
    }
}
