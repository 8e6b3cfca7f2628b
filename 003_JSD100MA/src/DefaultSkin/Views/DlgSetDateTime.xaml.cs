/*
 * Lets the user edit a unit's date, time and time zone. When the DataContext becomes a
 * UnitControl, its values are copied into this control's notifying properties, which the XAML
 * binds. A one-second timer then keeps advancing Time, so the shown clock runs. OK writes the
 * edited values back as a new DateTime and UnitTimeZone and closes through the CloseDialog
 * command. Cancel closes without writing anything. The timer stops on Unloaded or when a new
 * DataContext arrives.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using JSD100MALib.Model;


namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DlgSetDateTime.xaml
    /// </summary>
    public partial class DlgSetDateTime : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The date and the time of day are held apart and only joined again in OKButton_Click.
        /// </summary>
        DateTime _date = new DateTime();
        TimeSpan _time = new TimeSpan();
        private Timer _timer;
        private string _TimeZoneHours;
        private string _TimeZoneMinutes;
        private string _TimeZoneNameStd;
        private string _TimeZoneNameDst;
        private Boolean _DaylightSavingsObserved;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public DlgSetDateTime()
        {
            // These defaults are shown only until a DataContext supplies the unit's values.
            _TimeZoneHours = "00";
            _TimeZoneMinutes = "00";
            _TimeZoneNameStd = "PST";
            _TimeZoneNameDst = "PDST";
            _DaylightSavingsObserved = false;

            InitializeComponent();
        }

        private void DSDT_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UnitControl unit = e.NewValue as UnitControl;
            // Keeps only the calendar day; the time of day goes into Time on the next line.
            Date = new DateTime(unit.DateTime.Year, unit.DateTime.Month, unit.DateTime.Day);
            Time = unit.DateTime.TimeOfDay;
            TimeZoneHours = unit.TimeZone.Hours;
            TimeZoneMinutes = unit.TimeZone.Minutes;
            TimeZoneNameStd = unit.TimeZone.StdNameTimeZone;
            TimeZoneNameDst = unit.TimeZone.DstNameTimeZone;
            DaylightSavingsObserved = unit.TimeZone.DaylightSavingsObserved;
            // Ticks every 1000 ms on a thread-pool thread; the step is handed to the UI thread, so
            // it cannot race the user's edits of Time. A clock from an earlier DataContext stops.
            if (_timer != null)
                _timer.Dispose();
            _timer = new Timer(
                  new TimerCallback((a) =>
                  {
                      Dispatcher.BeginInvoke(new Action(() => Time += new TimeSpan(0, 0, 1)));
                  }),
                  null, 1000, 1000);
        }

        private void DSDT_Unloaded(object sender, RoutedEventArgs e)
        {
            // The dialog is closed: its clock stops.
            if (_timer != null)
                _timer.Dispose();
        }

        /// <summary>
        /// Notifies the bindings; it does nothing if no one has subscribed.
        /// </summary>
        void RaisePropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        public DateTime Date
        {
            get { return _date; }

            set
            {
                // A notification is raised only on a real change, so the bindings are not
                // refreshed by equal values.
                if (_date.CompareTo(value) != 0)
                {
                    // Drops any time part, so a value at 14:30 is stored as midnight of that day.
                    _date = new DateTime(value.Year, value.Month, value.Day);
                    RaisePropertyChanged("Date");
                }
            }
        }

        public TimeSpan Time
        {
            get { return _time; }

            set
            {
                if (_time.CompareTo(value) != 0)
                {
                    _time = value;
                    RaisePropertyChanged("Time");
                }
            }
        }

        public string TimeZoneHours
        {
            get { return _TimeZoneHours; }

            set
            {
                // Strings are compared by value, so setting the same text again raises nothing.
                if (value != _TimeZoneHours)
                {
                    _TimeZoneHours = value;
                    RaisePropertyChanged("TimeZoneHours");
                }
            }
        }

        public string TimeZoneMinutes
        {
            get { return _TimeZoneMinutes; }

            set
            {
                if (value != _TimeZoneMinutes)
                {
                    _TimeZoneMinutes = value;
                    RaisePropertyChanged("TimeZoneMinutes");
                }
            }
        }

        public string TimeZoneNameStd
        {
            get { return _TimeZoneNameStd; }

            set
            {
                if (value != _TimeZoneNameStd)
                {
                    _TimeZoneNameStd = value;
                    RaisePropertyChanged("TimeZoneNameStd");
                }
            }
        }

        public string TimeZoneNameDst
        {
            get { return _TimeZoneNameDst; }

            set
            {
                if (value != _TimeZoneNameDst)
                {
                    _TimeZoneNameDst = value;
                    RaisePropertyChanged("TimeZoneNameDst");
                }
            }
        }

        public Boolean DaylightSavingsObserved
        {
            get { return _DaylightSavingsObserved; }

            set
            {
                if (value != _DaylightSavingsObserved)
                {
                    _DaylightSavingsObserved = value;
                    RaisePropertyChanged("DaylightSavingsObserved");
                }
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            UnitControl unit = this.DataContext as UnitControl;
            // Only the Hours, Minutes and Seconds parts are used, so milliseconds are dropped. A
            // Time the clock has pushed past one day keeps only its in-day part: for example,
            // 1.00:00:05 gives 00:00:05 on Date.
            unit.DateTime = new DateTime(
                _date.Year,
                _date.Month,
                _date.Day,
                _time.Hours,
                _time.Minutes,
                _time.Seconds);

            // The time zone is replaced as a whole with a new object built from the edited strings
            // and flag.
            unit.TimeZone = new UnitTimeZone(
                _TimeZoneHours,
                _TimeZoneMinutes,
                _TimeZoneNameStd,
                _TimeZoneNameDst,
                _DaylightSavingsObserved);
            ((System.Windows.Input.ICommand)Commands.CloseDialog).Execute(null);   
        }

        /// <summary>
        /// Closes without touching the unit, so edits held only in this control's fields are
        /// discarded.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ((System.Windows.Input.ICommand)Commands.CloseDialog).Execute(null);   
        }
    }
}
