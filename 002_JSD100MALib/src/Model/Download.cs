/*
 * Sends a firmware file loaded from disk to a connected device over one of two paths, reporting
 * progress and messages to bound UI properties. Load reads the file into a shared byte buffer, and
 * LoadFirmware then starts a worker thread. Over TCP/IP the worker posts the whole file to the
 * device's web update page. Otherwise it sends a bootload command and then each ':'-prefixed, CR
 * LF-terminated record as its own command. A mutex held by the worker for the whole transfer makes
 * a second LoadFirmware call give up while one is running, and UI-bound state is changed only
 * through the data source's synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Collections.ObjectModel;

namespace JSD100MALib.Model
{
    public class Download : BindableObject
    {
        Auditorium _auditorium;

        public Download(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        public bool DownloadConnectionStatus
        {
            get
            {
                return _auditorium.Connection.Connected;
            }
        }

        /// <summary>
        /// Bound log of download messages; worker threads add to it only inside SyncContext
        /// callbacks.
        /// </summary>
        public ObservableCollection<string> _downloadLog;
        public Uri _hostUri;
        public string _hexFileName;
        /// <summary>
        /// Raw file bytes and their length, filled by Load and read by the worker thread and the
        /// parsing helpers.
        /// </summary>
        byte[] _fdata;
		int _datalen;
		/// <summary>
		/// Read cursor into _fdata, advanced record by record by ParseHexFileData.
		/// </summary>
		int _rdIndx;
        /// <summary>
        /// Text of the record most recently parsed, without its CR LF.
        /// </summary>
        string _szCmdData;
        string _szDevice;
        private const int CmdBufSize = 1024;
		/// <summary>
		/// Scratch buffer reused for every record, which caps a record at CmdBufSize bytes.
		/// </summary>
		byte[] _CmdData = new byte[CmdBufSize];
                public string _downloadFile = JSD100MALib.Properties.Resources.XSP100DefaultFileName;


        public string TargetDevice
        {
            get
            {
                return _szDevice;
            }
            set
            {
                _szDevice = value;
            }
        }


        double _downloadProgress;
        public double DownloadProgress
        {
            get
            {
                return _downloadProgress;
            }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (_downloadProgress != value)
                {
                    _downloadProgress = value;
                    RaisePropertyChanged("DownloadProgress");
                }
            }
        }

        public void LogDownloadMessage(string message)
        {
            DownloadLog.Add(message);
        }

        public ObservableCollection<string> DownloadLog
        {
            get
            {
                // Created lazily, so LogDownloadMessage works before any collection is assigned.
                return this._downloadLog ??
                    (this._downloadLog = new ObservableCollection<string>());
            }
            set
            {
                _downloadLog = value;
            }
        }



        public void SetDownloadFile(string fname)
        {
            _downloadFile = fname;
        }

        /// <summary>
        /// dProgress is pushed to the UI only when its truncated whole percent is a multiple of
        /// this value.
        /// </summary>
        public const uint _progUpdateRate = 5;
        private const long _dlMessageTimeout = 800000;

        public string DownloadFile
        {
            get
            {
                return _downloadFile;
            }
            set
            {
                _downloadFile = value;
            }
        }

        /// <summary>
        /// Reads the whole file into memory and resets progress, and returns whether it did. A
        /// missing file is ignored without a message and leaves any earlier data in place. Read or
        /// open errors are logged.
        /// </summary>
        public bool Load(string filepath)
        {
            try
            {
                if (File.Exists(filepath))
                {
                    _hexFileName = filepath;
                    using (FileStream fstream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                    {
                        // The file length is cast to int, and a buffer of exactly that size is
                        // allocated.
                        _datalen = (int)fstream.Length;
                        _fdata = new byte[_datalen];
                        fstream.Read(_fdata, 0, _datalen);
                        LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadMsg_HexFileRead);
                        // Resets progress so that a newly loaded file starts at 0 in the UI.
                        DownloadProgress = 0.0;
                        fstream.Close();
                        return true;
                    }
                }
            }
            catch
            {
                LogDownloadMessage("Can not open file");
            }
            return false;
        }

        Thread _downloadThread = null;
        AutoResetEvent _downloadStart = null;
        Mutex _downloadMutex = null;



        public void LoadFirmware()
        {
            _auditorium.ShowAuditoriumMessage(JSD100MALib.Properties.Resources.DownloadMsg_Download_In_Process, JSD100MALib.Properties.Resources.icchip, _dlMessageTimeout);

            // The mutex and the start event are created on first use and reused by later
            // downloads.
            if (_downloadMutex == null)
               _downloadMutex = new Mutex();

            if (_downloadStart == null)
                _downloadStart = new AutoResetEvent(false);
            

            // The worker thread holds this mutex for the whole transfer, so if a download is still
            // running this wait fails after 100 ms and the message shown above is hidden again.
            if (_downloadMutex.WaitOne(100))
            {
                if (_auditorium.Connection.Type == Connection.ConnectionType.TcpIP)
                {
                    _hostUri = new Uri("http://" + _auditorium.Connection.NetDevice.Address);
                    _downloadThread = new Thread(doUploadWebClient);
                }
                else
                {
                    _downloadThread = new Thread(doLoadFirmware);
                }
                _downloadThread.Name = "Load Firmware";
                _downloadThread.Start();
                // The worker signals the auto-reset event first and then blocks on the mutex.
                // Waiting here and releasing afterwards hands the mutex over to the worker once it
                // has started.
                _downloadStart.WaitOne();
                _downloadMutex.ReleaseMutex();
            }
            else
            {
                _auditorium.HideAuditoriumMessage();
                LogDownloadMessage(JSD100MALib.Properties.Resources.OperationAlreadyInProgress);
            }
        }

        private void doUploadWebClient()
        {
            string classid, uri;
            System.Net.WebClient wclient;
            string authorization, response;

            _downloadStart.Set();

            // Acquired after LoadFirmware releases it, and held until this method returns on
            // either path.
            _downloadMutex.WaitOne();
            // The form field name depends on the target: "1" for dsp1, "2" for dsp2, and "0" for
            // any other value, null included.
            classid = "0";
            if (_szDevice == "dsp1")
                classid = "1";
            else if (_szDevice == "dsp2")
                classid = "2";

            // Status polling is turned off for the whole transfer, and the success and failure
            // paths both end by disconnecting.
            JSDDataSource.Instance.SyncContext.Send(
                o =>
                {
                    _auditorium.Connection.PollStatus = false;
                    DownloadProgress = 0.0;
                    LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadMsg_DownloadingFile + " - " + _hexFileName);
                }, null);

            try
            {
                uri = _hostUri + "protect/update.html";
                wclient = new System.Net.WebClient();

                // Credentials are sent as an HTTP Basic Authorization header on the GET request
                // and are passed on to the multipart POST.
                authorization = Convert.ToBase64String(Encoding.ASCII.GetBytes("<username>:<password>"));
                wclient.Headers.Add("Authorization: Basic " + authorization + "\r\n");
                // The update page is fetched first, and the file is posted only if that page
                // returns a non-empty body.
                response = wclient.DownloadString(uri);
                if (response.Length > 0)
                {
                    int lastSeparator = _hexFileName.LastIndexOf("\\");
                    // Sends only the file's name. For example, "C:\fw\app.hex" becomes "app.hex",
                    // and a path with no backslash is sent whole.
                    string filename = _hexFileName.Substring(lastSeparator + 1);
                    Dictionary<string, object> postParameters = new Dictionary<string, object>();
                    postParameters.Add(classid, new FormUpload.FileParameter(_fdata, filename, "application/octet-stream"));
                    FormUpload.MultipartFormDataPost(uri, authorization, "JSD-100 GUI", postParameters);
                }

                // The device's reply is not tracked, so progress is timed instead. Nine steps from
                // 10 to 90 take about 16 s for dsp targets and 54 s for the others.
                for (double prog = 10.0; prog < 100.0; prog += 10.0)
                {

                    JSDDataSource.Instance.SyncContext.Send(
                        o =>
                        {
                            // If the connection has dropped and this exception surfaces through
                            // Send, the catch below logs the error and disconnects.
                            if (!_auditorium.Connection.Connected)
                                throw new Exception("Host Connection Lost");
                            _auditorium.Connection.PollStatus = false;
                            DownloadProgress = prog;
                        }, null);

                    if (classid == "1" || classid == "2")
                        Thread.Sleep(1800);
                    else
                        Thread.Sleep(6000);
                }
            }
            catch
            {
                JSDDataSource.Instance.SyncContext.Send(
                        o =>
                        {
                            LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadErrorMsg); 
                            _auditorium.HideAuditoriumMessage();
                            _auditorium.Connection.Disconnect();
                        }, null);
                // Released on this thread because a Mutex can only be released by the thread that
                // owns it.
                _downloadMutex.ReleaseMutex();
                return;
            }

            // Post is asynchronous, so the mutex below may be released before this completion
            // update runs on the UI context.
            JSDDataSource.Instance.SyncContext.Post(
                o =>
                {
                    DownloadProgress = 100.0;
                    LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadMsg_DownloadComplete);
                    _auditorium.HideAuditoriumMessage();
                    _auditorium.Connection.Disconnect();
                }, null);
            _downloadMutex.ReleaseMutex();
        }

        
        private void doLoadFirmware()
        {
            string szCmd;
            bool parsed, accepted;
            double dProgress;

            dProgress = 0.0;

            _downloadStart.Set();

            _downloadMutex.WaitOne();

            JSDDataSource.Instance.SyncContext.Send(
              o =>
              {
                  _auditorium.Connection.PollStatus = false;
                  DownloadProgress = 0.0;
                  LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadMsg_DownloadingFile + " - " + _hexFileName);
              }, null);

            // Example: a file with 200 LF bytes gives 0.5 percent per record.
            double progressPerLine = GetProgressRate();
            szCmd = "jsd100.sys.bootload\t" + _szDevice;

            // Passing an empty expected response makes the command succeed when the reply has no
            // result lines or its first line is empty.
            accepted = SendDownloadCmd(szCmd, string.Empty);
            if (!accepted)
            {
                JSDDataSource.Instance.SyncContext.Post(
                        o =>
                        {
                            LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadErrorMsg);
                            _auditorium.HideAuditoriumMessage();
                            // On this failure path polling is turned back on and the connection is
                            // kept, unlike the success path.
                            _auditorium.Connection.PollStatus = true;
                        }, null);
                _downloadMutex.ReleaseMutex();
                return;
            }

            if (_datalen > 0)
            {
                _rdIndx = 0;
                // Each pass consumes exactly one record, so any text other than records, such as a
                // trailing blank line, ends the transfer with an error.
                while (_rdIndx < _datalen)
                {
                    parsed = ParseHexFileData();
                    if (!parsed)
                    {
                        JSDDataSource.Instance.SyncContext.Post(
                        o =>
                        {
                            LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadErrorMsg);
                            _auditorium.HideAuditoriumMessage();
                            _auditorium.Connection.PollStatus = true;
                        }, null);
                        _downloadMutex.ReleaseMutex();
                        return;
                    }

                    szCmd = "jsd100.sys.bldata\t" + _szCmdData;
                    // Each data record must be answered with "0" or with no result lines at all.
                    accepted = SendDownloadCmd(szCmd, "0");
                    if (!accepted)
                    {
                        // A rejection before the end of the file aborts the transfer. A rejection
                        // of the last record instead disconnects and lets the completion path
                        // below run.
                        if (_rdIndx != _datalen)
                        {
                            JSDDataSource.Instance.SyncContext.Send(
                                o =>
                                {
                                    LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadErrorMsg);
                                    _auditorium.HideAuditoriumMessage();
                                    _auditorium.Connection.PollStatus = true;
                                }, null);
                             _downloadMutex.ReleaseMutex();
                             return;
                        }
                        else
                        {
                            JSDDataSource.Instance.SyncContext.Send(
                                o =>
                                {
                                    _auditorium.Connection.Disconnect();
                                }, null);
                        }
                    }

                    dProgress += progressPerLine;
                    // The cast truncates the running total. With 0.5 per record, totals of 5.0 and
                    // 5.5 both give 5 and update the UI, while 4.5 gives 4 and does not.
                    if (((uint)dProgress % _progUpdateRate) == 0)
                    {
                        JSDDataSource.Instance.SyncContext.Send(
                            o =>
                            {
                                DownloadProgress = dProgress;
                            }, null);
                    }
                }
            }

            JSDDataSource.Instance.SyncContext.Post(
                 o =>
                 {
                     DownloadProgress = 100.00;   // set progress done to 100%
                     LogDownloadMessage(JSD100MALib.Properties.Resources.DownloadMsg_DownloadComplete);
                     _auditorium.HideAuditoriumMessage();
                     _auditorium.Connection.Disconnect();
                 }, null);


            _downloadMutex.ReleaseMutex();
        }

        bool SendDownloadCmd(string szCommand, string szExpectedResp)
        {
            try
            {
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, szCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);

                // Returns false when no response arrives or when dispatching throws.
                if (cmd.WaitForResponse() == false)
                    return false;

                if (cmd.Result.Count == 0)
                {
                    return true;
                }
                else
                {
                    // For example, a bldata reply of "1" against the expected "0" returns false.
                    if (cmd.Result[0] == szExpectedResp)
                        return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// One record must start with ':' and end with CR LF, and this includes the last one. A
        /// file with LF-only line endings, a record without a terminator or a record longer than
        /// the 1024-byte command buffer fails. On success,
        /// _szCmdData holds the record without CR LF, and _rdIndx points at the next record.
        /// </summary>
        bool ParseHexFileData()
		{
			int idx = 0;

            _szCmdData = null;
			// The caller guarantees _rdIndx < _datalen on entry, so this first read is in range.
			if (_fdata[_rdIndx] == 0x3A)
			{
				while(_fdata[_rdIndx] != 0x0D)
				{
					// The length is checked before each copy, so up to 1024 bytes before CR fit
					// and the next byte fails.
					if(idx >= CmdBufSize)
					{
						return false;
					}
					_CmdData[idx++] = _fdata[_rdIndx++];
					// Running out of data before a CR means the record is unterminated.
					if(_rdIndx >= _datalen)
					{
						return false;
					}
				}

				// The pre-increment skips the CR and then requires an LF right after it. A CR at
				// the very end of the file fails.
				if(++_rdIndx < _datalen && _fdata[_rdIndx] == 0x0A)
				{
					// _szCmdData was set to null above, and concatenating a string to null yields
					// that string.
					_szCmdData += Encoding.ASCII.GetString(_CmdData, 0, idx);
                    ++_rdIndx;
                    return true;
				}
			}
            return false;
		}

        double GetProgressRate()
        {
            int idx = 0;
            double linecount = 0.0;

            while (idx < _datalen)
            {
                // Counts LF bytes as lines, which matches the number of records ParseHexFileData
                // accepts when every line is a record.
                if (_fdata[idx++] == 0x0A)
                    linecount += 1.0;
            }
            // A file with no LF yields 0, so progress stays at 0 until the final jump to 100.
            if (linecount > 0.0)
                return 100.0 / linecount;
            return 0.0;
        }


    }
}
