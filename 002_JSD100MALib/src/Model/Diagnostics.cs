using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace JSD100MALib.Model {
    /// <summary>
    ///     This class provides a view model for diagnostic support in
    ///     the application.  I/O tracing and collection is available
    ///     at the Windows stream level. IO and thread performance monitoring
    ///     is also provided.  Assign a Diagnostics object to the DataContext
    ///     of the window.
    /// </summary>
	public class Diagnostics : BindableObject {
        /// <summary>
        /// This view model polls the IOCP counters once a second and exposes them for binding.
        /// Changes raise notifications from the timer thread.
        /// </summary>
        private Auditorium _auditorium;
        private bool _loggingEnabled;
		private Stream _logFile;
		private TextWriterTraceListener _traceListener;
        private bool _debugPresent;
        private Timer _performanceCtrs;
        private long _activeThreads;
        private long _commandsQueued;
        private long _commandsDispatched;
        private long _ioQueueBacklogMax;
        private long _ioQueueBacklog;

        public Diagnostics(Auditorium auditorium) {
            _auditorium = auditorium;
            // prime the updates, and call back every second
            _performanceCtrs = new Timer(new TimerCallback(TimerCallback), null, 1000, 1000);

            if (Debugger.IsAttached) {
                DebugPresent = true;
            } else {
                DebugPresent = false;
            }
        }

        ~Diagnostics() {
            _performanceCtrs.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        ///     This function is a convience for the user to send a write-read command sequence
        ///     to the device.  If a device is not connected, this function will return
        ///     immediately.
        /// </summary>
        /// <param name="command">The raw device command string</param>
        /// <param name="resp">The raw device response in string format</param>
        public void SendCommand(string command, ref string resp) {
            if (_auditorium.Connection.Connected) {
                // The read timeout is raised to 10 s for raw console commands and restored
                // afterwards. If dispatch throws, the restore is skipped.
                _auditorium.Connection.SetReadTimeout(10000);
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, command);
                cmd.ShouldRetryRead = true;
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse()) {
                    // Any failed wait is reported as a syntax error, whatever the cause.
                    resp = "Syntax Error\r\n";
                } else {
                    string joined = "";
                    foreach (var field in cmd.Result) {
                        joined += field + '\t';
                    }
                    // The result fields are joined with tabs. The trailing tab and CR are removed,
                    // then a single CRLF is added.
                    resp = joined.TrimEnd('\r', '\t');
                    resp += "\r\n";
                }
                _auditorium.Connection.RestoreReadTimeout();
            } else {
                resp = "Not Connected\r\n";
            }
        }

		public bool StartLogging(string path) {
			try {
				// The listener is added to the global Trace listeners, so every Trace output in
				// the process goes to this file until StopLogging.
				_logFile = File.Create(path);
				_traceListener = new TextWriterTraceListener(_logFile);
				Trace.Listeners.Add(_traceListener);
				LoggingEnabled = true;
			} catch {
				// If creating the file or listener fails, LoggingEnabled stays false.
				return false; // failed logging
			}
		    return true;
		}

		public void StopLogging() {
			try {
				// stop the logging, then write out what the listener still holds before the file closes
				Trace.Listeners.Remove(_traceListener);
				_traceListener.Flush();
				_logFile.Close();
			    _traceListener = null;
			    _logFile = null;
				LoggingEnabled = false;
			} catch { }
		}

	    /// <summary>
	    ///     Indicates whether logging to disk file is enabled or not.
	    /// </summary>
		public bool LoggingEnabled {
			get { return _loggingEnabled; }
			private set {
				if (value != _loggingEnabled) {
					_loggingEnabled = value;
					RaisePropertyChanged("LoggingEnabled");
					// LoggingNotEnabled is derived from the same field, so it is notified along
					// with LoggingEnabled.
					RaisePropertyChanged("LoggingNotEnabled");
				}
			}
		}

        /// <summary>
        ///     Convience accessor
        /// </summary>
        public bool LoggingNotEnabled {
            get { return !_loggingEnabled; }
        }

        private void TimerCallback(object state) {
            ActiveThreads = JSDDataSource.Instance.IOCP.ActiveThreads;
            CommandsQueued = JSDDataSource.Instance.IOCP.CommandsQueued;
            CommandsDispatched = JSDDataSource.Instance.IOCP.CommandsDispatched;
            IOQueueBacklog = JSDDataSource.Instance.IOCP.IOBacklog;
            IOQueueBacklogMax = JSDDataSource.Instance.IOCP.IOBacklogMax;
        }

        public long ActiveThreads {
            get { return _activeThreads; }
            private set {
                if (value != _activeThreads) {
                    _activeThreads = value;
                    RaisePropertyChanged("ActiveThreads");
                }
            }
        }

        public long CommandsQueued {
            get { return _commandsQueued; }
            private set {
                if (value != _commandsQueued) {
                    _commandsQueued = value;
                    RaisePropertyChanged("CommandsQueued");
                }
            }
        }

        public long CommandsDispatched {
            get { return _commandsDispatched; }
            private set {
                if (value != _commandsDispatched) {
                    _commandsDispatched = value;
                    RaisePropertyChanged("CommandsDispatched");
                }
            }
        }

        /// <summary>
        ///     This value measures the maximum IO backlog since the last reset, typically
        ///     application load.
        /// </summary>
        public long IOQueueBacklogMax {
            get { return _ioQueueBacklogMax; }
            private set {
                if (value != _ioQueueBacklogMax) {
                    _ioQueueBacklogMax = value;
                    RaisePropertyChanged("IOQueueBacklogMax");
                }
            }
        }

        /// <summary>
        ///     This value is a simple queue depth counter, which is the number of IO Requests that 
        ///     still need to be dispatched.  To view the backlog maximum since the last reset, use
        ///     IOQueueBacklogMax
        /// </summary>
        public long IOQueueBacklog {
            get { return _ioQueueBacklog; }
            private set {
                if (value != _ioQueueBacklog) {
                    _ioQueueBacklog = value;
                    RaisePropertyChanged("IOQueueBacklog");
                }
            }
        }

	    /// <summary>
	    ///     Returns whether the application is running under debugger.
	    /// </summary>
	    public bool DebugPresent {
            get { return _debugPresent; }
            // Unlike the other setters, this raises a notification even when the value does not
            // change.
            set { _debugPresent = value; RaisePropertyChanged("DebugPresent"); }
        }
	}
}
