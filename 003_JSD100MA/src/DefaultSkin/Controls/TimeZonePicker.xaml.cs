/*
 * Provides a time zone offset picker: two validation rules accept hour text from -12 to 12 and
 * minute text from 0 to 59, and the control exposes hour, minute, standard and daylight names and
 * a daylight-observed flag as bindable dependency properties. The plus and minus buttons step
 * either the hour or the minute, depending on which text box last received focus, and write the
 * result back as text. Static helpers read the local machine's time zone: one stores the current
 * UTC offset in a field shared by every picker, and another turns the zone's long names into
 * initials.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;


namespace JSD100MA.DefaultSkin.Controls
{
    /// <summary>
    /// Accepts only integer text from -12 to 12 inclusive; a non-string value becomes null, fails
    /// TryParse and is rejected, as is "13" or "-13".
    /// </summary>
    internal class TimeHourValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string str = value as string;
            int time;

            if (!Int32.TryParse(str, out time))
                return new ValidationResult(false, null);
            if (time > 12 || time < -12)
                return new ValidationResult(false, null);
            return new ValidationResult(true, null);
        }
    }

    /// <summary>
    /// Accepts only integer text from 0 to 59 inclusive, so "60", "-1" or an empty string are all
    /// rejected.
    /// </summary>
    internal class TimeMinuteValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string str = value as string;
            int time;

            if (!Int32.TryParse(str, out time))
                return new ValidationResult(false, null);
            if (time > 59 || time < 0)
                return new ValidationResult(false, null);
            return new ValidationResult(true, null);
        }
    }

    /// <summary>
    /// Interaction logic for TimeZonePicker.xaml
    /// </summary>
    public partial class TimeZonePicker : UserControl
    {
        /// <summary>
        /// Per picker: focusing its minute box makes its own +/- buttons step minutes.
        /// </summary>
        private bool _minuteSelected = false;

        public TimeZonePicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hour and minute are kept as text; the click handlers parse them with Convert.ToInt32, so
        /// a bound value must hold integer text when a button is pressed.
        /// </summary>
        public static readonly DependencyProperty TimeZoneHourProperty =
          DependencyProperty.Register("TimeZoneHour", typeof(String), typeof(TimeZonePicker), new PropertyMetadata("00"));

        public String TimeZoneHour
        {
            get { return (String)GetValue(TimeZoneHourProperty); }
            set { SetValue(TimeZoneHourProperty, value); }
        }

        public static readonly DependencyProperty TimeZoneMinuteProperty =
          DependencyProperty.Register("TimeZoneMinute", typeof(String), typeof(TimeZonePicker), new PropertyMetadata("00"));

        public String TimeZoneMinute
        {
            get { return (String)GetValue(TimeZoneMinuteProperty); }
            set { SetValue(TimeZoneMinuteProperty, value); }
        }

        public static readonly DependencyProperty TimeZoneStdNameProperty =
          DependencyProperty.Register("TimeZoneStdName", typeof(String), typeof(TimeZonePicker), new PropertyMetadata("PST"));

        public String TimeZoneStdName
        {
            get { return (String)GetValue(TimeZoneStdNameProperty); }
            set { SetValue(TimeZoneStdNameProperty, value); }
        }

        public static readonly DependencyProperty TimeZoneDstNameProperty =
          DependencyProperty.Register("TimeZoneDstName", typeof(String), typeof(TimeZonePicker), new PropertyMetadata("PDST"));

        public String TimeZoneDstName
        {
            get { return (String)GetValue(TimeZoneDstNameProperty); }
            set { SetValue(TimeZoneDstNameProperty, value); }
        }

        public static readonly DependencyProperty TimeZoneDstObservedProperty =
          DependencyProperty.Register("TimeZoneDstObserved", typeof(Boolean), typeof(TimeZonePicker), new PropertyMetadata(false));

        public Boolean TimeZoneDstObserved
        {
            get { return (Boolean)GetValue(TimeZoneDstObservedProperty); }
            set { SetValue(TimeZoneDstObservedProperty, value); }
        }

        private enum TimeZoneNames
        {
            Standard = 0,
            DaylightSavings
        }

        /// <summary>
        /// Static, so one value is shared by all picker instances; it is written only by
        /// GetTimeZoneHere.
        /// </summary>
        private static TimeSpan _currentUtcOffset;

        /// <summary>
        /// Hour wraps around: 12 becomes 13, which exceeds the range and is set to -12. Minute 59
        /// becomes 60 and resets to 0. The hour is written without padding (for example "-3"),
        /// while the minute is written with two digits (for example "07").
        /// </summary>
        private void TimeZoneIncrement_Click(object sender, RoutedEventArgs e)
        {
            if (_minuteSelected)
            {
                int minute = Convert.ToInt32(TimeZoneMinute);
                minute++;
                if(minute > 59 || minute < 0)
                {
                    minute = 0;
                }
                TimeZoneMinute = minute.ToString("D2");
            }
            else
            {
                int hour = Convert.ToInt32(TimeZoneHour);
                hour++;
                if (hour > 12)
                {
                    hour = -12;
                }
                else if(hour < -12)
                {
                    hour = 12;
                }
                TimeZoneHour = hour.ToString();
            }
        }

        /// <summary>
        /// Hour -12 becomes -13 and wraps to 12. Minute 0 becomes -1, which is out of range and is
        /// reset to 0, so decrementing from 0 leaves the minute at "00".
        /// </summary>
        private void TimeZoneDecrement_Click(object sender, RoutedEventArgs e)
        {
            if (_minuteSelected)
            {
                int minute = Convert.ToInt32(TimeZoneMinute);
                minute--;
                if (minute > 59 || minute < 0)
                {
                    minute = 0;
                }
                TimeZoneMinute = minute.ToString("D2");
            }
            else
            {
                int hour = Convert.ToInt32(TimeZoneHour);
                hour--;
                if (hour > 12)
                {
                    hour = -12;
                }
                else if (hour < -12)
                {
                    hour = 12;
                }
                TimeZoneHour = hour.ToString();
            }
        }

        /// <summary>
        /// Focusing the hour box switches both buttons back to stepping hours.
        /// </summary>
        private void TimeZoneHourBox_GotFocus(object sender, RoutedEventArgs e)
        {
            _minuteSelected = false;
        }

        /// <summary>
        /// The minute mode stays on until the hour box is focused again.
        /// </summary>
        private void TimeZoneMinuteBox_GotFocus(object sender, RoutedEventArgs e)
        {
            _minuteSelected = true;
        }

        /// <summary>
        /// Gets the offset in effect at this moment, so it already includes any daylight saving
        /// shift that applies now.
        /// </summary>
        private static void GetTimeZoneHere()
        {
            TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
            DateTime localtime = DateTime.Now;
            _currentUtcOffset = currentTimeZone.GetUtcOffset(localtime);
        }

        /// <summary>
        /// Chooses between the zone's standard name and its daylight name, then shortens the chosen
        /// name to its initials.
        /// </summary>
        private static String GetTimeZoneName(TimeZoneNames nameType)
        {
            TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
            if (nameType == TimeZoneNames.Standard)
            {
                return ShortTimeZoneFormat(currentTimeZone.StandardName);
            }
            else
            {
                return ShortTimeZoneFormat(currentTimeZone.DaylightName);
            }
        }

        /// <summary>
        /// Builds the abbreviation from the first character of each space-separated word and skips
        /// words that start with '('. For example, "Pacific Standard Time" becomes "PST".
        /// </summary>
        private static String ShortTimeZoneFormat(String timeZoneStandardName)
        {
            String[] tempName = timeZoneStandardName.Split(new Char[] { ' ' });
            String newName = String.Empty;
            foreach (String temp in tempName)
            {
                if (temp[0] != '(')
                {
                    newName = newName + temp[0];
                }
            }
            return newName;
        }

        /// <summary>
        /// An out-of-range hour is replaced with 0 rather than clamped, so "15" becomes "0". The
        /// normalized text is returned through the ref parameter.
        /// </summary>
        private static void TimeZoneHourValidate(ref string TimeHours)
        {
                int TimeHourToBeModified = Convert.ToInt32(TimeHours);
                if(TimeHourToBeModified > 12 || TimeHourToBeModified < -12)
                {
                    TimeHourToBeModified = 0;
                }
                TimeHours = TimeHourToBeModified.ToString();
        }

        /// <summary>
        /// An out-of-range minute is reset to 0 and the result is always two digits, so "75"
        /// becomes "00" and "5" becomes "05".
        /// </summary>
        private static void TimeZoneMinuteValidate(ref string TimeMinutes)
        {
            int TimeMinutesToBeModified = Convert.ToInt32(TimeMinutes);
            if (TimeMinutesToBeModified > 59 || TimeMinutesToBeModified < 0)
            {
                TimeMinutesToBeModified = 0;
            }
            TimeMinutes = TimeMinutesToBeModified.ToString("D2");
        }
    }
}
