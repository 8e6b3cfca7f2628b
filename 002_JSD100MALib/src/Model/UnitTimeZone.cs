/*
 * Keeps a UTC offset as a pair of strings for hours and minutes, a derived string of total
 * seconds, standard and daylight names, and a daylight-saving flag. The default constructor reads
 * these from the local machine's zone. Changing Hours or Minutes recomputes the seconds, while
 * SetTimeZoneSeconds works the other way round and sets hours and minutes from a number of
 * seconds. GetTimeZoneCmdArgs joins the seconds, the flag and both names into one tab-separated
 * string.
 */
using System;

namespace JSD100MALib.Model
{
	public class UnitTimeZone
	{
		/// <summary>
		/// Reads the local zone first, because GetTimeZoneSeconds parses the hour and minute
		/// strings that GetTimeZoneHere fills in.
		/// </summary>
		public UnitTimeZone ()
		{
			GetTimeZoneHere();
			GetTimeZoneSeconds();
		}
		/// <summary>
		/// The current name is chosen by the daylight flag. The hour and minute strings must parse
		/// as integers, or GetTimeZoneSeconds throws a FormatException.
		/// </summary>
		public UnitTimeZone(string  tzHours,string  tzMinutes, string tzNameStd, string tzNameDst, bool tzDsObserved)
		{
			_TimeZoneHours = tzHours;
			_TimeZoneMinutes = tzMinutes;
			_TimeZoneNameStd = tzNameStd;
			_TimeZoneNameDst = tzNameDst;
			_daylightSavingsObserved = tzDsObserved;
			_daylightSavingsObservedString = tzDsObserved?"1":"0";
			if (tzDsObserved)
			{
				_TimeZoneName = tzNameDst;
			}
			else
			{
				_TimeZoneName = tzNameStd;
			}
			GetTimeZoneSeconds();
		}
		private void GetTimeZoneHere()
		{
			System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
			System.DateTime now = System.DateTime.Now;
			localZone.ToUniversalTime(now);
			System.TimeSpan utcOffset = localZone.GetUtcOffset(now);
			_TimeZoneHours = utcOffset.Hours.ToString();
			// Minutes are made absolute when the hours are non-zero, as the hours carry the sign;
			// an offset like -00:30 keeps the minus on the minutes.
			_TimeZoneMinutes = (utcOffset.Hours != 0 ? Math.Abs(utcOffset.Minutes) : utcOffset.Minutes).ToString("D2");
			_TimeZoneNameStd = ShortTimeZoneFormat(localZone.StandardName);
			_TimeZoneNameDst = ShortTimeZoneFormat(localZone.DaylightName);
			// The flag reflects whether daylight saving is in effect right now, not whether the
			// zone has it at all.
			if (localZone.IsDaylightSavingTime(now))
			{
				_daylightSavingsObserved = true;
				_daylightSavingsObservedString = "1";
				_TimeZoneName = _TimeZoneNameDst;
			}
			else
			{
				_daylightSavingsObserved = false;
				_daylightSavingsObservedString = "0";
				_TimeZoneName = _TimeZoneNameStd;
			}
		}
		private string ShortTimeZoneFormat(string timeZoneName)
		{
			// Builds an abbreviation from the first letter of each word, skipping words that start
			// with '('; e.g. "Central European Standard Time" gives "CEST". Empty words, from
			// doubled spaces or an empty name, are skipped.
			string[] words = timeZoneName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string stripped = string.Empty;
			foreach (string word in words)
			{
				if (word[0] != '(')
				{
					stripped += word[0];
				}
			}
			return stripped;
		}
		/// <summary>
		/// Convert.ToInt32 gives 0 for null and throws for text that is not a number.
		/// </summary>
		public void GetTimeZoneSeconds()
		{
			int tz_hrs = System.Convert.ToInt32(_TimeZoneHours);
			int tz_min = System.Convert.ToInt32(_TimeZoneMinutes);
			long tz_total_secs = tz_hrs * 60 * 60;
			// The minutes take the sign of the hours: "-3" and "30" give -10800 - 1800 = -12600.
			// With zero hours the minutes keep their own sign: "0" and "-30" give -1800.
			if (tz_total_secs >= 0)
			{
				tz_total_secs += tz_min * 60;
			}
			else
			{
				tz_total_secs += tz_min * 60 * -1;
			}
			_TimeZoneSeconds = tz_total_secs.ToString();
		}
		/// <summary>
		/// Division truncates toward zero, and the minutes are stored without a sign in two digits:
		/// 19800 gives "5" and "30", and -12600 gives "-3" and "30". The seconds string is kept
		/// exactly as passed in.
		/// </summary>
		public void SetTimeZoneSeconds(long tzSecs)
		{
			long tz_hrs = tzSecs / 3600;
			long tz_min = (tzSecs - (tz_hrs * 3600)) / 60;
			_TimeZoneHours = tz_hrs.ToString();
			if (tz_min >= 0)
			{
				_TimeZoneMinutes = tz_min.ToString("D2");
			}
			else
			{
				tz_min *= -1;
				_TimeZoneMinutes = tz_min.ToString("D2");
			}
			_TimeZoneSeconds = tzSecs.ToString();
		}
		/// <summary>
		/// Uses the boolean flag, not DaylightSavingsObservedString; an example result is
		/// "-18000\t1\tEST\tEDT".
		/// </summary>
		public string GetTimeZoneCmdArgs()
		{
			string ds_flag = _daylightSavingsObserved?"1":"0";
			return (_TimeZoneSeconds + "\t" + ds_flag + "\t" + _TimeZoneNameStd + "\t" + _TimeZoneNameDst);
		}
		public string Hours
		{
			get
			{
				return _TimeZoneHours;
			}
			set
			{
				// Recomputes the seconds only on a change, so the new value must parse as an
				// integer.
				if(value != _TimeZoneHours)
				{
					_TimeZoneHours = value;
					GetTimeZoneSeconds();
				}
			}
		}
		public string Minutes
		{
			get
			{
				return _TimeZoneMinutes;
			}
			set
			{
				if(value != _TimeZoneMinutes)
				{
					_TimeZoneMinutes = value;
					GetTimeZoneSeconds();
				}
			}
		}
		public string StdNameTimeZone
		{
			get
			{
				return _TimeZoneNameStd;
			}
			set
			{
				if(value != _TimeZoneNameStd)
				{
					_TimeZoneNameStd = value;
				}
			}
		}
		public string DstNameTimeZone
		{
			get
			{
				return _TimeZoneNameDst;
			}
			set
			{
				if(value != _TimeZoneNameDst)
				{
					_TimeZoneNameDst = value;
				}
			}
		}
		/// <summary>
		/// Not kept in step with DaylightSavingsObserved after construction.
		/// </summary>
		public string TimeZoneName
		{
			get
			{
				return _TimeZoneName;
			}
			set
			{
				if(value != _TimeZoneName)
				{
					_TimeZoneName = value;
				}
			}
		}
		public bool DaylightSavingsObserved
		{
			get
			{
				return _daylightSavingsObserved;
			}
			set
			{
				// Keeps the string form in step with the flag, but only from this side: setting
				// DaylightSavingsObservedString does not change the flag.
				if(value != _daylightSavingsObserved)
				{
					_daylightSavingsObserved = value;
					_daylightSavingsObservedString = (value)?"1":"0";
				}
			}
		}
		public string DaylightSavingsObservedString
		{
			get
			{
				return _daylightSavingsObservedString;
			}
			set
			{
				if(value != _daylightSavingsObservedString)
				{
					_daylightSavingsObservedString = value;
				}
			}
		}
		private string _TimeZoneHours;
		private string _TimeZoneMinutes;
		private string _TimeZoneNameStd;
		private string _TimeZoneNameDst;
		private string _TimeZoneName;
		private bool _daylightSavingsObserved;
		private string _daylightSavingsObservedString;
		private string _TimeZoneSeconds;
	}
}
