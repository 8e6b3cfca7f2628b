using JSD100MALib.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace JSD100MALib
{
    /// <summary>Class <c>NetDeviceDiscovery</c> detects net devices by UDP broadcast and keeps their availability up to date.</summary>
    public class NetDeviceDiscovery
    {
        /// <summary>Function <c>NetDeviceDiscovery</c> constructor.</summary>
        public NetDeviceDiscovery(ObservableCollection<NetDevice> list)
        {
            // The caller's list is kept by reference, so devices added during discovery appear in
            // the bound collection.
            _list = list;
            // start ResponseCallback listener
            _udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 30303)) { MulticastLoopback = false };
            // The socket listens on the same port the discovery message is sent to; each callback
            // re-arms the next receive.
            _udpClient.BeginReceive(new AsyncCallback(ResponseCallback), _udpClient);
            // initialize timers
            _autoDetectTimer = new Timer((object o) => { AutoDetectNetDevices(false); }, null, Timeout.Infinite, Timeout.Infinite);
            // Both timers are created stopped and are armed only by AutoDetectNetDevices and
            // ResponseCallback.
            _evaluateDetectDevicesTimer = new Timer((object o) => { EvalDetectedDevices(); }, null, Timeout.Infinite, Timeout.Infinite);
            // start detection
            AutoDetectNetDevices(true);
        }

        internal void Destroy()
        {
            _udpClient.Close();
            _autoDetectTimer.Dispose();
            _evaluateDetectDevicesTimer.Dispose();
        }

        /// <summary>
        /// onRequest true schedules the first periodic round after 1 s; periodic rounds reschedule
        /// every 10 s and evaluate replies 6 s later.
        /// </summary>
        internal void AutoDetectNetDevices(bool onRequest)
        {
            try
            {
                // disable timer
                _autoDetectTimer.Change(Timeout.Infinite, Timeout.Infinite);
                // global broadcast
                _udpClient.EnableBroadcast = true;
                _udpClient.MulticastLoopback = false;
                _udpClient.Send(_discoverMsg, _discoverMsg.Length, new IPEndPoint(IPAddress.Parse("255.255.255.255"), 30303));
                // broadcast stored ip devices
                var storedDevices = _list.Where(netdevice => netdevice.AutoDetected == false);
                // Broadcast is switched off again before the unicast sends and switched back on at
                // the start of the next round.
                _udpClient.EnableBroadcast = false;
                _udpClient.MulticastLoopback = false;
                foreach (NetDevice d in storedDevices)
                {
                    // switch the addresstype
                    if(d.AddressType == UriHostNameType.IPv4)
                    {
                        _udpClient.Send(_discoverMsg, _discoverMsg.Length, new IPEndPoint(IPAddress.Parse(d.Address), 30303));
                    }
                    if(d.AddressType == UriHostNameType.Dns && null != d.ResolvedAddress)
                    {
                        // A DNS entry is sent to its ResolvedAddress; one not resolved yet is
                        // skipped, so the remaining devices are still probed this round.
                        _udpClient.Send(_discoverMsg, _discoverMsg.Length, new IPEndPoint(IPAddress.Parse(d.ResolvedAddress), 30303));
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are swallowed so the finally block still re-arms the timer and
                // discovery keeps running.
                var exc = e.Message;
            }
            finally
            {
                // set new autodetection interval
                try {
                    if (onRequest)
                    {
                        _autoDetectTimer.Change(1000, Timeout.Infinite);
                    }
                    else
                    {
                        _autoDetectTimer.Change(10000, Timeout.Infinite);
                        _evaluateDetectDevicesTimer.Change(6000, Timeout.Infinite);
                    }
                }
                catch(Exception ex)
                {
                    var exc = ex.Message;
                }
            }
        }

        private void ResponseCallback(IAsyncResult ar)
        {
            // receive data and fill NetDevices
            try
            {
                UdpClient udpClient = (UdpClient)ar.AsyncState;
                // After Close the socket is gone; returning here ends the receive loop instead of
                // calling EndReceive on a closed client.
                if (udpClient.Client == null) return;
                var recvIp = new IPEndPoint(0, 0);
                var message = Encoding.ASCII.GetString(udpClient.EndReceive(ar, ref recvIp));
                // Replies may use CRLF or CR line ends; both are reduced to CR before splitting
                // into fields.
                string[] words = message.Replace("\r\n", "\r").Split('\r');
                // evaluate only odin 100 message
                if (words.Count() >= 3)
                {
                    // Field 1 is the MAC address; only replies whose MAC starts with this prefix
                    // are taken as devices.
                    if (words[1].StartsWith("00-23-FC-12", StringComparison.Ordinal))
                    {
                        if (words.Count() >= 5)
                        {
                            // The sender's IP comes from the packet, not from the message; fields
                            // 3 and 4 are optional and default to empty strings.
                            lock (_detected) _detected.Add(new NetDevice(recvIp.Address.ToString(), words[1], words[0], words[2], words[3], words[4], true,true));
                        }
                        else
                        {
                            lock (_detected) _detected.Add(new NetDevice(recvIp.Address.ToString(), words[1], words[0], words[2], "", "",true,true));
                        }
                    }
                    // start evaluation
                    _evaluateDetectDevicesTimer.Change(1000, Timeout.Infinite);
                }
                // When an earlier line throws, the handler below re-arms the receive instead.
                udpClient.BeginReceive(new AsyncCallback(ResponseCallback), udpClient);
            }
            catch (Exception e)
            {
                var exc = e.Message;
                // A failed receive, e.g. a reset reported after a probe to an offline stored device,
                // does not end the loop: the next receive is armed until one starts or the client
                // is closed.
                UdpClient udpClient = (UdpClient)ar.AsyncState;
                while (udpClient.Client != null)
                {
                    try
                    {
                        udpClient.BeginReceive(new AsyncCallback(ResponseCallback), udpClient);
                        break;
                    }
                    catch (Exception ex)
                    {
                        exc = ex.Message;
                    }
                }
            }
        }

        /// <summary>Function <c>EvalDetectedDevices</c> merges the detected devices into the device list.</summary>
        /// <Remark>Steps:</Remark>
        ///     <list type="bullet"><item><description>Update list: add new detected devices, or take over the address data of stored devices with an equal resolved address</description></item>
        ///     <item><description>Update list: set Available to true for detected devices and store their data</description></item>
        ///     <item><description>Update list: set Available to false which are not detected</description></item></list>
        private void EvalDetectedDevices()
        {
            // use smallest synchronisation context for thread safe actions; the lock keeps replies
            // from being added while the detected list is merged and cleared
            JSDDataSource.Instance.SyncContext.Send(new SendOrPostCallback((object o) => { lock (_detected) MergeDetectedDevices(); }), null);
        }

        /// <summary>
        /// Runs on the UI synchronisation context because it changes the observable list bound to
        /// the view.
        /// </summary>
        private void MergeDetectedDevices()
        {
            var comparer = new CompareNetIPDevices();
            if (_detected.Count > 0)
            {
                // STEP 1
                var newReplies = _detected.Except(_list, comparer);
                foreach (var item in newReplies)
                {
                    var matches = _list.Where((nd) => {
                        return (nd.ResolvedAddress == item.Address);
                    });
                    // Exactly one match is required; zero or several matches add the reply as a
                    // new device.
                    if (matches.Count() == 1)
                    {
                        var match = matches.First();
                        item.Address = match.Address;
                        item.ResolvedAddress = match.ResolvedAddress;
                        item.AddressType = match.AddressType;
                    }
                    else // items are now available!
                    {
                        _list.Add(item);
                    }
                }
            }
            // STEP 2
            var detectedDevices = _list.Intersect(_detected, comparer);
            foreach (NetDevice device in detectedDevices)
            {
                // Only devices coming back from unavailable take over MAC, host name and serial
                // from the reply; devices already available keep their values.
                if (device.Available == false)
                {
                    device.Available = true;
                    // Matching uses the same comparer, so a device whose Address is a DNS name
                    // finds the reply from its resolved address.
                    var replies = _detected.Where((a) => { return comparer.Equals(device, a); });
                    var reply = replies.First();
                    device.MACAddress = reply.MACAddress;
                    device.HostName = reply.HostName;
                    device.SerialNumber = reply.SerialNumber;
                }
            }
            // STEP 3
            var undetected = _list.Except(_detected, comparer);
            foreach (NetDevice device in undetected)
            {
                if (device.Available == true)
                {
                    device.Available = false;
                }
            }
            // Replies are consumed per evaluation; a device that misses a round is marked
            // unavailable at the next one.
            _detected.Clear();
        } // MergeDetectedDevices


        #region networking
        // timers
        private System.Threading.Timer _autoDetectTimer;
        private System.Threading.Timer _evaluateDetectDevicesTimer;
        // networking
        private UdpClient _udpClient;
        private byte[] _discoverMsg = Encoding.ASCII.GetBytes("Discovery: Who is out there?");
        /// <summary>
        /// Filled on the socket callback thread and read on the UI thread, each under a lock on
        /// the list.
        /// </summary>
        private List<NetDevice> _detected = new List<NetDevice>();
        private ObservableCollection<NetDevice> _list;
        #endregion // networking
    } // NetDeviceDiscovery class
}
