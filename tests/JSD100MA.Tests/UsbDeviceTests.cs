/*
 * Drives UsbDevice through WinUsbLib. FirstUnit takes the first path that DeviceManagement reports
 * and builds an unconstructed device with a 512-byte read buffer, a 50 ms timeout and two retries.
 * Each test connects, runs CR-ended commands through Send then Read, and disconnects, except the
 * one that sends without connecting.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using JSD100MALib.Model;
using WinUsbLib;
using Xunit;

namespace JSD100MA.Tests
{
    /// <summary>
    /// The set-IP tool's exchanges with a unit, through UsbDevice and the WinUsbLib stand-in.
    /// UsbDevice's constructor reads its timeouts from JSDDataSource.Instance, which needs WPF, so
    /// the device is made without it and given the fields that constructor and its initialisers set.
    /// </summary>
    public class UsbDeviceTests
    {
        private static UsbDevice FirstUnit()
        {
            List<string> paths = new List<string>();
            // A new random GUID is passed, and paths[0] below needs the search to return at least
            // one path.
            new DeviceManagement().FindDeviceFromGuid(System.Guid.NewGuid(), ref paths);

            UsbDevice device = (UsbDevice)FormatterServices.GetUninitializedObject(typeof(UsbDevice));
            Set(device, "_WinUsbLibDev", new WinUsbLibDevice());
            Set(device, "_readBufferLen", 512);
            Set(device, "_readTimeout", 50);
            Set(device, "_retryCount", 2);
            // The path is parsed last, once the library device and read settings are in place.
            typeof(UsbDevice).GetMethod("ParseUsbPathName", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(device, new object[] { paths[0] });
            return device;
        }

        private static void Set(UsbDevice device, string field, object value)
        {
            typeof(UsbDevice).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, value);
        }

        /// <summary>
        /// Read fills the reply through its ref argument, and the reply is returned raw with its
        /// CR.
        /// </summary>
        private static string Exchange(UsbDevice device, string command)
        {
            string reply = null;
            device.Send(command);
            device.Read(ref reply);
            return reply;
        }

        [Fact]
        public void SetIPThenSelectingTheUnitReadsTheNewSettingsBack()
        {
            UsbDevice device = FirstUnit();
            device.Connect();

            Assert.True(device.Connected);
            // Setting the address returns address, mask and gateway, tab-separated and ended by
            // CR.
            Assert.Equal("169.254.1.7\t255.255.0.0\t169.254.1.1\r", Exchange(device, "jsd100.sys.ip\t169.254.1.7\t255.255.0.0\t169.254.1.1\r"));
            Exchange(device, "jsd100.sys.save_settings\r");
            // After save_settings, the same command with no parameters returns the three values
            // that were set.
            Assert.Equal("169.254.1.7\t255.255.0.0\t169.254.1.1\r", Exchange(device, "jsd100.sys.ip\r"));
            device.Disconnect();
        }

        [Fact]
        public void ReplyLongerThanOnePacketIsReadWhole()
        {
            UsbDevice device = FirstUnit();
            device.Connect();
            string comment = new string('c', 100);

            // The whole echo of the 100-character comment, CR included, comes back from one Read
            // call.
            Assert.Equal(comment + "\r", Exchange(device, "jsd100.sys.comments\t" + comment + "\r"));
            device.Disconnect();
        }

        [Fact]
        public async Task ReplyThatFillsTheBufferWithoutCRFailsAfterItsRetries()
        {
            UsbDevice device = FirstUnit();
            device.Connect();
            // 600 characters exceed the 512-byte read buffer set in FirstUnit, so the buffer fills
            // before any CR arrives.
            device.Send("jsd100.sys.comments\t" + new string('c', 600) + "\r");
            string reply = null;

            Task<System.Exception> read = Task.Run(() => Record.Exception(() => device.Read(ref reply)));

            Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000)));
            Assert.IsType<JSDIOException>(await read);
            device.Disconnect();
        }

        [Fact]
        public void ReadWithNoReplyTimesOutAfterItsRetries()
        {
            UsbDevice device = FirstUnit();
            device.Connect();
            string reply = null;

            // Nothing was sent, so Read throws once its retries at the 50 ms timeout run out.
            Assert.Throws<JSDIOException>(() => device.Read(ref reply));
            device.Disconnect();
        }

        [Fact]
        public void SendOnAClosedDeviceFails()
        {
            UsbDevice device = FirstUnit();

            // Connect was never called, so Send throws JSDIOException.
            Assert.Throws<JSDIOException>(() => device.Send("jsd100.sys.ip\r"));
        }
    }
}
