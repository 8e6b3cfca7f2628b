/*
 * Downloads a device's event log, which the code treats as a ring of 32768 records, and shows it
 * as text lines or saves it as a tab-separated file. DownloadLatest and DownLoadAll turn the
 * unit's current record number into a start and end index, then DownloadLog hands the backward
 * walk to a worker thread that reads one record per log_read command. The worker touches shared
 * fields and raises property changes only through JSDDataSource.Instance.SyncContext.Send, and
 * swaps its finished list into _unitLogRecords there. Each record is printed with three clocks:
 * UTC, the unit's zone offset, and the PC's local zone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.IO;
using System.Text;
using Sonic.Net;
using JSD100MALib.Properties;


namespace JSD100MALib.Model
{
	public class UnitLog : BindableObject
	{
		/// <summary>
		/// Ring size of the unit's log; record indexes wrap from 0 back to 32767 while walking
		/// backwards.
		/// </summary>
		const int			 _dlLogSize = 32768;
		/// <summary>
		/// Record count fetched by DownloadLatest; DownloadLog also reuses this value as its 100 ms
		/// mutex wait.
		/// </summary>
		const int			 _numOfLatest = 100;
		/// <summary>
		/// Progress is pushed to the UI only when the truncated progress value is a multiple of
		/// this.
		/// </summary>
		public const uint	 _progUpdateRate = 5;  // 5%

		Auditorium			_auditorium;		

		public System.Collections.ObjectModel.ObservableCollection<string>     _unitMsgLog;
		public List<UnitLogRecord>                                              _unitLogRecords;

		AutoResetEvent                                                          _logThreadTerminate;
		/// <summary>
		/// Index of the first (newest) record read; the walk moves downward from here.
		/// </summary>
		public int	    	_dlStart;
		/// <summary>
		/// Walk stops when the index reaches this value, so the record at _dlEnd itself is never
		/// read.
		/// </summary>
		public int		    _dlEnd;
		public int          _dlNumRec;
		public bool         _isLogWrapped = false;
		public int 			nLastRecNum = 0;
		/// <summary>
		/// Progress added per record read, chosen so a full walk sums to about 100.
		/// </summary>
		public double		_progRate;

		/// <summary>
		/// Held by the worker thread for the whole download, so a second DownloadLog that cannot
		/// take it within 100 ms reports that an operation is already running.
		/// </summary>
		Mutex               _downloadMutex;
		AutoResetEvent      _downloadStart;

		// Progress bar parameter
		private double                             _logDownloadProgress;

		// Time Zone Description
		private int                                _unitTimeZoneOffset;
		private string                             _unitTimeZoneName;

		// Constructor
		public UnitLog(Auditorium auditorium)
		{
			_auditorium = auditorium;
			_unitLogRecords = new List<UnitLogRecord>();
			this.LogDownloadProgress = 0.0;
			_unitTimeZoneOffset = 0;
			_unitTimeZoneName = "UTC";
		}

		// Download Last 100 Event Log
		public void DownloadLatest()
		{
			ClearUnitLog();
			// Example: start 250 gives end 150, so records 250 down to 151 are read (100 records).
			// Start 30 gives end 32768 - 70 = 32698, so 30..0 and then 32767..32699 are read,
			// again 100 records.
			this._dlStart = this._dlNumRec = GetCurrentRecordNumber();
			if ( this._dlStart >= _numOfLatest ) {
				this._dlEnd = this._dlStart - _numOfLatest;
				this._isLogWrapped = false;
			} else {
				this._dlEnd = _numOfLatest - this._dlStart;
				this._dlEnd = _dlLogSize - this._dlEnd;
			}

			// One percent per record, so 100 records reach 100.
			this._progRate = 1.0;

			DownloadLog();
			  
		}

		// Download All Event Log
		public void DownLoadAll()
		{
			ClearUnitLog();
			UnitLogRecord dummyRec;
			// End starts one past the newest record, wrapped to 0 at the top of the ring; that
			// slot is probed to learn whether the ring has wrapped.
			this._dlStart = this._dlNumRec = this.GetCurrentRecordNumber();
			this._dlEnd = this._dlStart + 1;
			if ( this._dlEnd >= _dlLogSize )
				this._dlEnd = 0;
			dummyRec = this.GetRecord(this._dlEnd);
			// An empty slot after the newest record means either the log never wrapped, or the
			// slot is simply empty; the last ring slot settles which.
			if ( dummyRec.RecordNum == -1 ) {
				dummyRec = this.GetRecord(_dlLogSize-1);
				if ( dummyRec.RecordNum > -1){
					this._dlEnd = (this._dlStart + 1) % _dlLogSize;
					this._progRate = 100.0 / _dlLogSize;
				} else {
					this._dlEnd = 0;
					// Unwrapped log: walk from the newest record down to index 1, with progress
					// scaled to the start index.
					this._progRate = 100.0 / this._dlStart;
				}
			} else {
				// A filled slot after the newest record means the ring is full, so the walk goes
				// all the way round and stops just before start + 1.
				this._dlEnd = (this._dlStart + 1) % _dlLogSize;
				this._progRate = 100.0 / _dlLogSize;
			}

			DownloadLog();
		}

		// Save downloaded Log
		public void SaveUnitLog(string _fileName)
		{
		    if (_fileName != null)
		    {
				// Status polling is paused while the file is written, as it is during a download,
				// and resumed afterwards.
				_auditorium.Connection.PollStatus = false;
		        if (File.Exists(_fileName))
		            File.Delete(_fileName);

		        // The file was deleted just above, so Append mode here writes a fresh file.
		        using (var stream = new FileStream(_fileName, FileMode.Append, FileAccess.Write))
		        {
		            byte[]  bytes;
		            DateTime date, dateTz, dateLocal;
		            string  str = GetUnitInfo(); //unit information
		            Encoding enc = Encoding.ASCII;
		            bytes = enc.GetBytes(str);
		            stream.Write(bytes, 0, bytes.Length);

		            if (_unitLogRecords.Count > 0)
		            {
		                // Records were collected newest first, so iterating backwards writes them
		                // oldest first.
		                for (int i = _unitLogRecords.Count - 1; i > -1; i--)
		                {
		                    date = ConvertToDateTime(_unitLogRecords[i].Time);
		                    dateTz = ConvertToDateTime(_unitLogRecords[i].Time + _unitTimeZoneOffset);
		                    dateLocal = date.ToLocalTime();

		                    str = _unitLogRecords[i].RecordNum.ToString() + '\t'
		                        + date.Month + "/" + date.Day + "/" + date.Year + " " + date.TimeOfDay + '\t'
		                        + dateTz.Month + "/" + dateTz.Day + "/" + dateTz.Year + " " + dateTz.TimeOfDay + '\t'
		                        + dateLocal.Month + "/" + dateLocal.Day + "/" + dateLocal.Year + " " + dateLocal.TimeOfDay + '\t'
		                        + _unitLogRecords[i].Source + "\t"
		                        + _unitLogRecords[i].Text + "\t"
		                        + _unitLogRecords[i].ExtText + "\r\n";

		                    bytes = enc.GetBytes(str);
		                    stream.Write(bytes, 0, bytes.Length);
		                }
		            }
		            else
		            {
		                // empty record
		                LogDownloadMessage(Resources.Download_Msg_LogEmpty);
		            }
		            stream.Close();
		        }
				_auditorium.Connection.PollStatus = true;
		    }
		    else
		        _auditorium.ShowStatusMessage(Resources.FileCreationError, Resources.cancel,
		                                      _auditorium.MessageDisplayTime);
		}

		public System.Collections.ObjectModel.ObservableCollection<string> UnitMsgLog
		{
			get
			{
				// Created on first access, so ClearUnitLog may find it still null.
				if( _unitMsgLog == null)
					_unitMsgLog = new System.Collections.ObjectModel.ObservableCollection<string>();
				return _unitMsgLog;
			}
		}

		public double LogDownloadProgress
		{
			get { return _logDownloadProgress; }
			set { _logDownloadProgress = value; }
		}

		// Clear list
		public void ClearUnitLog()
		{
			// The progress setter raises no change notification, so it is raised here explicitly.
			if( _unitMsgLog != null)
				_unitMsgLog.Clear();
			_unitLogRecords.Clear();
			this.LogDownloadProgress = 0.0;
			RaisePropertyChanged("LogDownloadProgress");
		}

		// Cancel Log Download
		public void CancelUnitLog()
		{
			// The worker polls this event once per record, so cancelling takes effect after the
			// record in progress.
			_logThreadTerminate.Set();
		}

		// Download Log
		public void DownloadLog()
		{
			_auditorium.ShowAuditoriumMessage(Resources.DownloadMsg_Download_In_Process,
										null, -1, true, Resources.Downlaod_Log_Cancel);
			GetJsdTimeZoneOffset();
			if (_downloadMutex == null)
			{
				_downloadMutex = new Mutex();
			}

			if (_downloadStart == null)
			{
				_downloadStart = new AutoResetEvent(false);
			}

			// The caller takes the mutex before starting the worker and keeps it until the worker
			// signals it is running; the worker then takes the mutex itself and holds it until the
			// download ends.
			if (_downloadMutex.WaitOne(_numOfLatest))
			{
				_auditorium.Connection.PollStatus = false;  // Stop pooling for a while
				_logThreadTerminate = new AutoResetEvent(false);
				Thread threadDL = new Thread(new ThreadStart(doDownloadLog));
				threadDL.Name = "Download Log";
				threadDL.Start();

				// Waits for the worker to be alive before releasing, so the worker's own WaitOne
				// gets the mutex next.
				_downloadStart.WaitOne();
				_downloadMutex.ReleaseMutex();
			}
			else
			{
				_auditorium.HideAuditoriumMessage();
				LogDownloadMessage(Resources.OperationAlreadyInProgress);
			}
		}

		// Helper function downloading the requested record range
		private void doDownloadLog()
		{
			int nCurrentRec = 0;
			int nLogEnd = 0;
			int nLogSize = 0;
			double dProgress = 0;
			double dProgRate = 1.0;
			string logDownloadStatus = null;
			bool bRet = true;
			UnitLogRecord newRec;
			List<UnitLogRecord> unitLog = new List<UnitLogRecord>();

			// now it's safe to start main function
			_downloadStart.Set();

			// wait until we can lock on it.
			_downloadMutex.WaitOne();  

			// Download parameters are copied on the UI context so the loop below works on local
			// values.
			JSDDataSource.Instance.SyncContext.Send(
				delegate
				{
					nCurrentRec = _dlStart;
					nLogEnd = _dlEnd;
					nLogSize = _dlLogSize;
					dProgRate = _progRate;
					this.LogDownloadProgress = 1.0;
					this.RaisePropertyChanged("LogDownloadProgress");
				}, null);

			JSDDataSource.Instance.SyncContext.Send(
				delegate
				{
					string tz = GetTimeZoneName();
					logDownloadStatus = string.Format(Resources.UnitLogHeading, _unitTimeZoneName, tz);
					LogDownloadMessage(logDownloadStatus);
				}, null);

			do
			{
				// An unreadable or empty record ends the walk early; everything read so far is
				// still kept and shown.
				newRec = GetRecord(nCurrentRec);
				if (newRec.RecordNum == -1)
				{
					System.Diagnostics.Debug.Print("Bad record = " + nCurrentRec.ToString());
					break;
				}
				unitLog.Add(newRec);
				
				dProgress += dProgRate;

				// Example: with a rate of 1.0 updates go out at 5, 10, 15 and so on; with
				// 100/32768 per record the truncated value stays 0 for about 328 records, so each
				// of those records sends an update.
				if ((uint)dProgress % UnitLog._progUpdateRate == 0)
				{
					JSDDataSource.Instance.SyncContext.Send(
						delegate
						{
							this.LogDownloadProgress = dProgress;
							this.RaisePropertyChanged("LogDownloadProgress");
						}, null);
				}

				if (_logThreadTerminate.WaitOne(0))
					bRet = false;

				// Walking downward wraps from index 0 to 32767.
				nCurrentRec--;
				if (nCurrentRec == -1)
					nCurrentRec = (nLogSize - 1);
			} while (nCurrentRec != nLogEnd && bRet != false);
			if (bRet)
				logDownloadStatus = "-- " + Resources.DownloadMsg_DownloadComplete + "--";
			else
				logDownloadStatus = "-- " + Resources.DownloadMsg_DownloadCancel + "--";

			JSDDataSource.Instance.SyncContext.Send(
				delegate
				{
					// The finished list replaces the shared one on the UI context, then display,
					// message hiding and polling resume happen there too.
					_unitLogRecords = unitLog;
					this.LogDownloadProgress = 0.0;
					this.RaisePropertyChanged("LogDownloadProgress");

					ShowLog(logDownloadStatus);
					_auditorium.HideAuditoriumMessage();
					_auditorium.Connection.PollStatus = true;
				}, null);

			_downloadMutex.ReleaseMutex();
		}

		// Helper function get current record number
		private int GetCurrentRecordNumber()
		{
			JSDCommand		cmd;
			string			cmdString = "jsd100.sys.log_read";

			int				nRecordNum = 0; // 0-nLogSize(32768) normaly, -1 for invalid record

			cmd = new JSDCommand( _auditorium.Connection, cmdString);
			cmd.ShouldRetryRead = true;
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
			// A timeout, an empty reply or an unparsable number all give 0.
			if( cmd.WaitForResponse() == false)       // command timed out
				return 0;

			if (cmd.Result.Count == 0)      // device stopped responding
				return 0;

			nRecordNum = 0;
			int.TryParse(cmd.Result[0].Trim(), out nRecordNum);
			return nRecordNum;
		}

		public UnitLogRecord GetRecord(int nRec)
		{
			UnitLogRecord recordSrc = new UnitLogRecord();
			// -1 marks a failed or empty record; callers test RecordNum == -1 to stop.
			recordSrc.RecordNum = -1;	

			JSDCommand				cmd;
			string					cmdString = "jsd100.sys.log_read\t"+nRec.ToString();

			cmd = new JSDCommand(_auditorium.Connection, cmdString);
			cmd.ShouldRetryRead = true;
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
			if (cmd.WaitForResponse() == false)       // command timed out
			{
				recordSrc.RecordNum = -1;	
				return recordSrc;
			}

			if (cmd.Result.Count < 3)
				return recordSrc;

			try
			{
				recordSrc.RecordNum = nRec;

				// A first field of two characters or fewer is treated as an empty log slot.
				if (cmd.Result[0].Length <= 2)
				{
					recordSrc.RecordNum = -1;
					recordSrc.Source = "None";
					recordSrc.Text = "None";
					return recordSrc;
				}

				// Time is seconds since 1970 UTC; if it fails to parse, Time keeps the value 0,
				// which shows as the epoch.
				double.TryParse(cmd.Result[0].Trim(), out recordSrc.Time);
				recordSrc.Source = cmd.Result[1];
				recordSrc.Text = cmd.Result[2];
				// A fourth reply field is optional extra text; without it ExtText stays null.
				if (cmd.Result.Count == 4)
					recordSrc.ExtText = cmd.Result[3];
				return recordSrc;
			}
			catch (FormatException)
			{
				recordSrc.RecordNum = -1;
				return recordSrc;
			}
		}

		public int GetUnitUtcTime()
		{
			int nTime;

		    JSDCommand cmd;
		    string cmdString = "jsd100.sys.time";
		    cmd = new JSDCommand(_auditorium.Connection, cmdString);
		    JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
		    if (cmd.WaitForResponse() == false) // command timed out
		    {
		        nTime = 0;
		    }

            // No result or an unparsable reply gives 0, which shows as the epoch.
            if (cmd.Result.Count == 0)
		        nTime = 0;
		    else
		        int.TryParse(cmd.Result[0].Trim(), out nTime);

		    return nTime;
		}

		private void LogMessage(UnitLogRecord newRec)
		{
			_unitLogRecords.Add(new UnitLogRecord(newRec));
		}

		private void ShowLog(string status)
		{
			if (_unitLogRecords.Count > 0)
			{
				DateTime date, dateTz, dateLocal;
				// Prints oldest first. Example line: "00042: 1/2/1970 00:00:00 - ..." with record
				// numbers padded to five digits.
				for (int i = _unitLogRecords.Count - 1; i > -1; i--)
				{
					date = ConvertToDateTime(_unitLogRecords[i].Time);
					dateTz = ConvertToDateTime(_unitLogRecords[i].Time + _unitTimeZoneOffset);
					dateLocal = date.ToLocalTime();

					String sLogRecord = _unitLogRecords[i].RecordNum.ToString("D5") + ": "
						+ date.Month + "/" + date.Day + "/" + date.Year + " " + date.TimeOfDay + " - "
						+ dateTz.Month + "/" + dateTz.Day + "/" + dateTz.Year + " " + dateTz.TimeOfDay + " - "
						+ dateLocal.Month + "/" + dateLocal.Day + "/" + dateLocal.Year + " " + dateLocal.TimeOfDay + " : "
						+ _unitLogRecords[i].Source + ", "
						+ _unitLogRecords[i].Text + ", "
						+ _unitLogRecords[i].ExtText;
					LogDownloadMessage(sLogRecord);
				}
				// The completion or cancel status is appended only when at least one record was
				// read.
				LogDownloadMessage(status);
			}
			else
			{
				// empty record
				LogDownloadMessage(Resources.Download_Msg_LogEmpty);
			}
		}

		/// <summary>
		/// Produce unit information
		/// </summary>
		/// <returns>Unit Information as a string</returns>
		private string GetUnitInfo()
		{
			// The header row carries the unit's current time in the same three clocks as the
			// records.
			int nUnitTime = GetUnitUtcTime();
			DateTime date = ConvertToDateTime(nUnitTime);
			DateTime dateTz = ConvertToDateTime(nUnitTime + _unitTimeZoneOffset);
			DateTime dateLocal = date.ToLocalTime();
			// Log Title
			string str = "\t\t\t" + string.Format(Resources.UnitLogFileTitle) + "\r\n";
			// Unit Information
			str = str + string.Format(Resources.UnitLogInfo, _auditorium.Connection.NetDevice.HostName, 
				_auditorium.ComponentInfo.SerialNumber, _auditorium.Connection.NetDevice.Address) + "\r\n";
			// Time Zone Information
			string sLocalTimeZoneName = GetTimeZoneName();
			str = str + string.Format(Resources.UnitLogInfoHeading, '\t', '\t', _unitTimeZoneName, '\t', sLocalTimeZoneName, '\t') + "\r\n";
			// time zon values
			str = str + "-----" + '\t' 
				+ date.Month + "/" + date.Day + "/" + date.Year + " " + date.TimeOfDay + '\t'
				+ dateTz.Month + "/" + dateTz.Day + "/" + dateTz.Year + " " + dateTz.TimeOfDay + '\t'
				+ dateLocal.Month + "/" + dateLocal.Day + "/" + dateLocal.Year + " " + dateLocal.TimeOfDay + "\r\n";

			return str;
		}

		private void GetJsdTimeZoneOffset()
		{
            JSDCommand cmd;
            string cmdString = "jsd100.sys.tz";
            cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() == false) // command timed out
            {
                _unitTimeZoneOffset = 0;
            }

            // The reply is expected as offset seconds, DST flag, standard name, daylight name;
            // fewer than four fields fall back to UTC with no offset.
            if (cmd.Result.Count < 4)
            {
                _unitTimeZoneOffset = 0;
                _unitTimeZoneName = "UTC";
            }
            else
            {
                // calculation
                int.TryParse(cmd.Result[0].Trim(), out _unitTimeZoneOffset);
                int nDST;
                int.TryParse(cmd.Result[1].Trim(), out nDST);

                if (cmd.Result[2] != null && cmd.Result[3] != null)
                {
                    // A DST flag of 0 selects the standard name, any other value the daylight
                    // name.
                    if (nDST == 0)
                        _unitTimeZoneName = cmd.Result[2];
                    else
                        _unitTimeZoneName = cmd.Result[3];
                }
            }
		}

		private string GetTimeZoneName()
		{
			string sPlatformTimeZone;
			TimeZone localZone = TimeZone.CurrentTimeZone;
			DateTime currentDate = DateTime.Now;
			if (localZone.IsDaylightSavingTime(currentDate))
			{
				sPlatformTimeZone = localZone.DaylightName;
			}
			else
			{
				sPlatformTimeZone = localZone.StandardName;
			}
			// Builds an acronym from the first letter of each word, skipping words that start with
			// '('; "Pacific Standard Time" gives "PST".
			string[] lwords = sPlatformTimeZone.Split(' ');
			string strTimeZone = string.Empty;
			for(int i=0; i<lwords.Length; i++)
			{
				if (lwords[i][0] != '(')
					strTimeZone = strTimeZone + lwords[i][0];
			}
			return strTimeZone;
		}

		private DateTime ConvertToDateTime(double unixTime)
		{
			DateTime date;
			// Negative times are clamped to the epoch. Example: 86400 gives 1970-01-02 00:00. The
			// result is of Unspecified kind, which ToLocalTime treats as UTC.
			if (unixTime < 0)
				date = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
			else
				date = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(unixTime);
			return date;
		}

		private double ConvertToUnixTime(DateTime dt)
		{
			System.DateTime sTime = new System.DateTime(1970, 1, 1, 0, 0, 0);
			double dRet = (dt - sTime).TotalSeconds;
			return dRet;
		}

		public void LogDownloadMessage(string message)
		{
			UnitMsgLog.Add(message);
		}
	}


	public class UnitLogRecord
	{
		public int RecordNum;
		public double Time;
		public string Source;
		public string Text;
		public string ExtText;

		public UnitLogRecord()
		{

		}

		/// <summary>
		/// Copies every field, so the new record can be changed without affecting lr.
		/// </summary>
		public UnitLogRecord(UnitLogRecord lr)
		{
			this.RecordNum = lr.RecordNum;
			this.Time = lr.Time;
			this.Source = lr.Source;
			this.Text = lr.Text;
			this.ExtText = lr.ExtText;
		}
	}
}
