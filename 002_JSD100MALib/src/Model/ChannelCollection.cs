/*
 * Keeps the auditorium's Channel objects in an observable list and owns the signal-generator state
 * they share. AssignAuditorium must run before the device-facing members, since they all read the
 * owning Auditorium's connection or config; it also hands the auditorium to every channel. Device
 * reads go through JSDDataSource's IOCP and block on WaitForResponse. GeneratorResp then sets each
 * channel's GeneratorActive, and GenModeResp sets GenMode. Writing GenMode sends the mode to the
 * device unless Config.DeferUnitUpdate is set, which UpdateDelta does while it applies device
 * replies.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing;
using JSD100MALib.Model;
using JSD100MALib.Properties;

namespace JSD100MALib.Model
{
    [Serializable]
    public class ChannelCollection : ObservableCollection<Channel>
    {
        /// <summary>
        /// Excluded from field serialization; it is set by AssignAuditorium, and members that use
        /// it cannot run before that.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;
        [NonSerialized]
        GeneratorMode _generatorMode;
        /// <summary>
        /// GenModeResp stores -1 for pink, -2 for sweep or the frequency in Hz here, while the
        /// GenMode setter stores the scaled value it sends.
        /// </summary>
        [NonSerialized]
        Int64 _unitGeneratorFreq;

        public enum GeneratorMode
        {
            Pink,
            _100Hz,
            _1kHz,
            _10kHz,
            Sweep
        };

        public ChannelCollection()
        {
            _generatorMode = GeneratorMode.Pink;
            _unitGeneratorFreq = -1;
        }

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            foreach (var item in this)
            {
                item.AssignAuditorium(_auditorium);
            }
        }

        public string ReportChannelsConfiguration()
        {
            string report = "# Channel Configurations.\r\n";

            int i = 0;
            foreach (var chan in this)
            {
                // Compares before incrementing, so only the first UnitChannels channels are
                // reported. With UnitChannels 2 and five channels, i is 2 on the third pass and
                // the loop stops.
                if (i++ == _auditorium.UnitControl.UnitChannels)
                    break;
                report += chan.ReportChannelConfiguration();
            }

            return report;
        }

        public void ExchangeDeviceParams(bool send)
        {
            JSDCommand cmd;
            string cszCommand;

            cszCommand = "jsd100.sys.generator_frequency";
            // Only a read (send false) queries the generator settings; on send the method goes
            // straight to the per-channel exchange, and generator state is not written here.
            if (!send)
            {
                cmd = new JSDCommand(_auditorium.Connection, cszCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                // A false WaitForResponse leaves the current mode untouched and moves on to the
                // next query.
                if (cmd.WaitForResponse())
                    GenModeResp(cmd);
            }

            cszCommand = "jsd100.sys.generator";
            if (!send)
            {
                cmd = new JSDCommand(_auditorium.Connection, cszCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse())
                    GeneratorResp(cmd);
            }

            // Each channel exchanges its own parameters in the same direction, after the generator
            // queries have finished.
            foreach (var chan in this)
            {
                chan.ExchangeDeviceParams(send);
            }

        }

        internal void UpdateDelta(Int64 delta)
        {
            // Only a delta carrying the Generator flag makes this method re-read the generator
            // state; every bit is still passed on to the channels below.
            if ((delta & (Int64)Connection.DeltaFlags.Generator) != 0)
            {
                JSDCommand cmdGenerator = new JSDCommand(_auditorium.Connection, "jsd100.sys.generator");
                JSDCommand cmdGenFreq = new JSDCommand(_auditorium.Connection, "jsd100.sys.generator_frequency");

                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmdGenerator);
                // If either reply does not arrive, the method returns at once, which also skips
                // the per-channel UpdateDelta loop for this delta.
                if (!cmdGenerator.WaitForResponse())
                    return;
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmdGenFreq);
                if (!cmdGenFreq.WaitForResponse())
                    return;

                // With DeferUnitUpdate set, the GenMode setter does not send the value it just
                // read straight back to the device; the flag is cleared once both replies are
                // applied.
                _auditorium.Config.DeferUnitUpdate = true;

                GeneratorResp(cmdGenerator);
                GenModeResp(cmdGenFreq);

                _auditorium.Config.DeferUnitUpdate = false;
            }

            foreach (var chan in this)
            {
                chan.UpdateDelta(delta);
            }

        }
        
        /// <summary>
        /// A channel is marked active when the reply's Result contains its ChannelIndex as text;
        /// reply items 1 and 3 turn on the channels with those indexes and set every other channel
        /// inactive.
        /// </summary>
        private void GeneratorResp(JSDCommand cmd)
        {
            foreach (var chan in this)
                chan.GeneratorActive = cmd.Result.Contains(chan.ChannelIndex.ToString());
        }

        private void GenModeResp(JSDCommand cmd)
        {
            // The words pink and sweep are checked first and map to the -1 and -2 markers; any
            // other reply must be a number.
            if (cmd.Result[0].Trim() == "pink")
            {
                _unitGeneratorFreq = -1;
                GenMode = GeneratorMode.Pink;
                return;
            }
            if (cmd.Result[0].Trim() == "sweep")
            {
                _unitGeneratorFreq = -2;
                GenMode = GeneratorMode.Sweep;
                return;
            }

            Int64 unitGeneratorFreq;
            // A reply that fails to parse, or is not one of the three accepted raw values, is
            // logged, but processing continues. The switch below then changes nothing unless the
            // converted value is exactly 100, 1000 or 10000.
            if ((!Int64.TryParse(cmd.Result[0], out unitGeneratorFreq)) || ((unitGeneratorFreq != 10000) && (unitGeneratorFreq != 100000) && (unitGeneratorFreq != 1000000)))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }

            // The raw value is converted with FromUnitLong before matching, so the cases are in
            // the converted unit, not the raw one.
            double freq = unitGeneratorFreq.FromUnitLong();
            switch ((long)freq)
            {
                case 100:
                    _unitGeneratorFreq = 100;
                    GenMode = GeneratorMode._100Hz;
                    break;
                case 1000:
                    _unitGeneratorFreq = 1000;
                    GenMode = GeneratorMode._1kHz;
                    break;
                case 10000:
                    _unitGeneratorFreq = 10000;
                    GenMode = GeneratorMode._10kHz;
                    break;
            }
        }

        public void ChangeActiveGeneratorChannel(Channel newChannel)
        {
         
            string alertmsgLFE = Resources.GeneratorOnChannels;
            Icon alertIconLFE = new Icon(SystemIcons.Exclamation, 40, 40);
            Bitmap bitmapLFE = alertIconLFE.ToBitmap();
            alertIconLFE.Dispose();

            // Changing the Active Generator -- turn OFF all the other generators.  Allow the LFE if this is targetted at the subwoofer.
            
            var generatorChannels = (from c in _auditorium.Config.ChannelsCol where c.GeneratorActive select c);

            // The query is lazy and is evaluated again by the foreach. If no channel currently has
            // its generator on, nothing changes, not even newChannel.
            if (generatorChannels.Count() > 0)
            {
                // Changes made while DeferUnitUpdate is set stay local as far as the GenMode
                // setter's check goes; the flag is cleared before newChannel is switched on, so
                // that last change is made undeferred.
                _auditorium.Config.DeferUnitUpdate = true;

                foreach (Channel alertch in generatorChannels)
                {
                    // For an LFE target, the channels already active stay on and are only named in
                    // the status message; for any other target, each one is turned off.
                    if (newChannel.ChannelId == Channel.Channels.LFE)
                    {
                       alertmsgLFE += "  " + alertch.Name;                        
                    }
                    else
                    {
                        alertch.GeneratorActive = false;
                    }

                }

                if (newChannel.ChannelId == Channel.Channels.LFE)
                {
                    // The message lists the channels left active, each after two spaces, with the
                    // exclamation icon rendered to a 40 by 40 bitmap.
                    _auditorium.ShowStatusMessage(alertmsgLFE, bitmapLFE, 5000);
                }

                _auditorium.Config.DeferUnitUpdate = false;
                
                newChannel.GeneratorActive = true;
            }
                
        }

        public GeneratorMode GenMode
        {
            get
            {
                return _generatorMode;
            }
            set
            {
                // Setting the same mode does nothing: no change event and no command.
                if (value != _generatorMode)
                {
                    _generatorMode = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("GenMode"));

                    // Sends to the device only when updates are not deferred and the connection is
                    // up; otherwise only the local value and the change event are updated.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string cszGenMode;
                        double freq=-1;
                        switch (_generatorMode)
                        {
                            case GeneratorMode._100Hz:
                                freq = 100;
                                break;
                            case GeneratorMode._1kHz:
                                freq = 1000;
                                break;
                            case GeneratorMode._10kHz:
                                freq = 10000;
                                break;
                            case GeneratorMode.Pink:
                                freq = -1;
                                break;
                            case GeneratorMode.Sweep:
                                freq = -2;
                                break;
                        }
                        // The mode's frequency is scaled by ToUnitLong(2). The -100 and -200 tests
                        // catch the scaled Pink and Sweep markers, so those go out as the words
                        // pink and sweep, and every other mode goes out as the scaled number.
                        _unitGeneratorFreq = freq.ToUnitLong(2);
                        if (_unitGeneratorFreq == -100)
                            cszGenMode = "pink";
                        else if (_unitGeneratorFreq == -200)
                            cszGenMode = "sweep";
                        else
                            cszGenMode = _unitGeneratorFreq.ToString();

                        // The command is queued without waiting for a reply.
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, "jsd100.sys.generator_frequency\t" + cszGenMode));
                    }
                }
            }
        }

    }

}
