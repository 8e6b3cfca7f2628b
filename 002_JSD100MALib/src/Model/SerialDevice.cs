/*
 * Wraps one named serial port for sending text commands to the device and reading its
 * carriage-return terminated replies. Settings come from the application defaults at construction
 * and are applied to a new SerialPort in Connect, which must run before Send, Read or Flush;
 * Disconnect closes and drops the port again. Send and Read turn every failure into a
 * JSDIOException, and the timeout, retry and poll properties write each change back to the
 * application defaults.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;

using JSD100MALib.Properties;

namespace JSD100MALib.Model {
	[Serializable]
	public class SerialDevice : BindableObject {
		private readonly string _port;
		[NonSerialized]
		private SerialPort _serialPort;
		private int _baudRate = 38400;
		private Parity _parity;
		private int _dataBits = 8;
		private StopBits _stopBits = StopBits.One;
		private Handshake _handshake;
		private int _writeTimeout;
		private int _readTimeout;
        // number of times to retry after failed write
		private int _retryCount;
        private int _statusPollInterval;
        private int _levelPollInterval;
        // read buffer
		private readonly int _readBufferLen = 512;

		public SerialDevice(string port) {
			// initialize with values from application default settings file
            _readTimeout = JSDDataSource.Instance.SerialDeviceReadTimeout;
            _writeTimeout = JSDDataSource.Instance.SerialDeviceWriteTimeout;
            _retryCount = JSDDataSource.Instance.SerialDeviceRetry;
            _statusPollInterval = JSDDataSource.Instance.SerialStatusPollInterval;
            _levelPollInterval = JSDDataSource.Instance.SerialLevelPollInterval;
			_port = port;
		}

		internal void Connect(Auditorium auditorium) {
			// show indication that serial device connection is in progress
			auditorium.ShowStatusMessage(String.Format(Resources.ConnectingSerialDevice, Port), Resources.pngConnecting, -1);

			// create the serial port object
			_serialPort = new SerialPort();
			// setup the communication parameters
			_serialPort.PortName = Port;
			_serialPort.BaudRate = _baudRate;
			_serialPort.Parity = _parity;
			_serialPort.DataBits = _dataBits;
			_serialPort.StopBits = _stopBits;
			_serialPort.Handshake = _handshake;
			// Timeouts are copied into the port only here, so changes made through ReadTimeout or
			// WriteTimeout afterwards take effect at the next Connect.
			_serialPort.ReadTimeout = _readTimeout;
			_serialPort.WriteTimeout = _writeTimeout;
			try {
				// open the serial port
				_serialPort.Open();
			}
			catch (Exception e) {
				// On failure Problem is set, a failure status is shown for MessageDisplayTime, and
				// only the original message is carried into the JSDIOException.
				auditorium.Problem = true;
				auditorium.ShowStatusMessage(String.Format(Resources.ConnectSerialDeviceFailed, Port), Resources.cancel, auditorium.MessageDisplayTime);
				throw new JSDIOException(e.Message);
			}

			// indicate success and clear no connection/mismatchconfig
			auditorium.Problem = false;
			auditorium.Connection.Connected = true;
			JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ConnectSerialDeviceSuccess, Port));
			Flush();

			// the query must be queued and executed on the UI sync context
			JSDDataSource.Instance.SyncContext.Post((a) => auditorium.QueryDeviceParameters(), null);
		}

		internal void Disconnect(Connection con) {
			// Requires a prior Connect; afterwards Send and Read throw the no-connection
			// JSDIOException until the next Connect.
			_serialPort.Close();
			_serialPort = null;
			con.Connected = false;
			var msg = String.Format(Resources.DisconnectSerialDeviceSuccess, Port);
			JSDDataSource.Instance.LogSystemMessage(msg);
		}

		internal void Send(string cmd) {
			if (_serialPort == null || !_serialPort.IsOpen) {
				throw new JSDIOException(String.Format(Resources.WriteFailedSerialDeviceNoConnect, Port));
			}
			int written = 0;
			// ASCII encoding turns any character outside that range into a question mark.
			byte[] byteCmd = System.Text.Encoding.ASCII.GetBytes(cmd);
			try {
				// On the first pass written is 0, so the whole array is written from offset 0 and
				// written reaches its length, ending the loop after one Write; an empty command
				// writes nothing and also ends.
				while (true) {
                    int offset = written > 0 ? written - 1 : 0;
					_serialPort.DiscardInBuffer();
                    // theory has this flushing out previous response misalignments
					_serialPort.Write(byteCmd, offset, byteCmd.Length - written);
					written += byteCmd.Length - written;
					if (written == byteCmd.Length) {
						break;
					}
				}
			}
			// catch timeout exceptions and throw new exception
			catch (Exception e) {
				throw new JSDIOException(String.Format(Resources.WriteFailedSerialDevice, Port, e.Message));
			}
		}

		internal void Read(ref string response) {
			if (_serialPort == null || !_serialPort.IsOpen) {
				throw new JSDIOException(String.Format(Resources.ReadFailedSerialDeviceNoConnect, Port));
			}
			const int minSleepTime = 2;
			// Number of 2 ms polls per retry round; for example a ReadTimeout of 1000 gives 500
			// polls, about one second, and a RetryCount of 3 allows up to three such rounds.
			int sleepCntr = _serialPort.ReadTimeout / minSleepTime;
			int bytesRead = 0;
			int offset = 0;
			byte[] readBuffer = new byte[_readBufferLen];
			response = "";

            // With a RetryCount of 0 or less the loop body never runs and the method returns with
            // response empty.
            for (var retries = _retryCount; retries > 0; ) {
			    for (int i = 0; i < sleepCntr; i++) {
				    try {
					    System.Threading.Thread.Sleep(minSleepTime);
					    offset = bytesRead > 0 ? bytesRead : 0;		// we'll overwrite the end CR that was read last
					    int localBytes = 0;
					    int avail = _serialPort.BytesToRead;
					    if (avail > 0) {
						    localBytes = _serialPort.Read(readBuffer, offset, avail);
						    if (localBytes < 1) {
							    continue;
						    }

						    bytesRead += localBytes;
						    // A reply counts as complete once the last byte received so far is a
						    // carriage return; the whole buffer from its start is then decoded as
						    // UTF-8.
						    if (readBuffer[bytesRead - 1] == '\r') {
							    response = System.Text.Encoding.UTF8.GetString(readBuffer,0, bytesRead);
							    if(!response.EndsWith("\r")) {
								    throw new JSDIOException(String.Format(Resources.ReadFailedSerialDeviceNoResponse, Port));
							    }
							    return;
						    }
					    }
				    } catch (Exception e) {
					    // Any exception inside a poll, including the JSDIOException thrown just
					    // above, is rewrapped with the ReadFailedSerialDevice message.
					    throw new JSDIOException(String.Format(Resources.ReadFailedSerialDevice, Port, e.Message));
				    }
			    }
			    // Reached after a full round of polls with no terminated reply; the last round
			    // throws instead of polling again.
			    if (--retries < 1) {
			        throw new JSDIOException(String.Format(Resources.ReadFailedSerialDevice, Port));
			    }
			}
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled only in builds
		/// defining DEBUG.
		/// </summary>
		[Conditional("DEBUG")]
		private void DumpResponse(string response) {
			Console.WriteLine(response);
		}

		public void Flush() {
			// dump the input and output buffers
			_serialPort.DiscardInBuffer();
			_serialPort.DiscardOutBuffer();
		}

		public string Port { get { return _port; } }

		public int RetryCount {
			get {
				return _retryCount;
			}
			// Like the other setters below, stores the value and persists it to the application
			// defaults only when it changes.
			set {
				if (value != _retryCount) {
					_retryCount = value;
					JSDDataSource.Instance.SerialDeviceRetry = value;
					RaisePropertyChanged("RetryCount");
				}
			}
		}

		public int WriteTimeout {
			get {
				return _writeTimeout;
			}
			set {
				if (value != _writeTimeout) {
					_writeTimeout = value;
					JSDDataSource.Instance.SerialDeviceWriteTimeout = value;
					RaisePropertyChanged("WriteTimeout");
				}
			}
		}

		public int ReadTimeout {
			get {
				return _readTimeout;
			}
			set {
				if (value != _readTimeout) {
					_readTimeout = value;
					JSDDataSource.Instance.SerialDeviceReadTimeout = value;
					RaisePropertyChanged("ReadTimeout");
				}
			}
		}

		public int StatusPollInterval {
			get { return _statusPollInterval; }
			set {
				if (value != _statusPollInterval) {
					_statusPollInterval = value;
					JSDDataSource.Instance.SerialStatusPollInterval = value;
					RaisePropertyChanged("StatusPollInterval");
				}
			}
		}

		public int LevelPollInterval {
			get { return _levelPollInterval; }
			set {
				if (value != _levelPollInterval) {
					_levelPollInterval = value;
					JSDDataSource.Instance.SerialLevelPollInterval = value;
					RaisePropertyChanged("LevelPollInterval");
				}
			}
		}
	}
}
