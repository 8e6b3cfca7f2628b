using System;
using System.Windows;
using System.Windows.Controls;

using System.Text.RegularExpressions;

using JSD100MALib;
using JSD100MALib.Model;
using System.Collections.ObjectModel;

namespace JSD100MA.DefaultSkin.Views {
    /// <summary>
    /// View for JSD Unit Settings
    /// </summary>
    public partial class AdvancedUnitSettings : UserControl {

        /// <summary> Dependency property for the sleep timer disable check box </summary>
        public static readonly DependencyProperty SleepTimerDisableProperty =
            DependencyProperty.Register("SleepTimerDisable",    // value
                                        typeof(Boolean?),       // type
                                        typeof(AdvancedUnitSettings),       // class
                                        null);

        /// <summary> Dependency property for the sleep timeout hour box </summary>
        public static readonly DependencyProperty SleepTimeoutHourProperty =
            DependencyProperty.Register("SleepTimeoutHour", // value
                                        typeof(String),     // type
                                        typeof(AdvancedUnitSettings),       // class
                                        new UIPropertyMetadata("00")
                                        );

        /// <summary> Dependency property for the sleep timeout minute box </summary>
        public static readonly DependencyProperty SleepTimeoutMinuteProperty =
            DependencyProperty.Register("SleepTimeoutMinute",    // value
                                        typeof(String),     // type
                                        typeof(AdvancedUnitSettings),       // class
                                        new UIPropertyMetadata("00")
                                        );

        /// <summary> Dependency property for the AES1 Status Collection </summary>
        public static readonly DependencyProperty AES1StatusColProperty =
            DependencyProperty.Register("AES1StatusCol",    // value
                                        typeof(ObservableCollection<AesStatus>),     // type
                                        typeof(AdvancedUnitSettings),       // class
                                        new PropertyMetadata(
                                        new ObservableCollection<AesStatus>()));

        /// <summary> Dependency property for the AES2 Status Collection </summary>
        public static readonly DependencyProperty AES2StatusColProperty =
            DependencyProperty.Register("AES2StatusCol",    // value
                                        typeof(ObservableCollection<AesStatus>),     // type
                                        typeof(AdvancedUnitSettings),       // class
                                        new PropertyMetadata(
                                        new ObservableCollection<AesStatus>()));

        /// <summary> Dependency property for the AES3 Status Collection </summary>
        public static readonly DependencyProperty AES3StatusColProperty =
            DependencyProperty.Register("AES3StatusCol",    // value
                                        typeof(ObservableCollection<AesStatus>),     // type
                                        typeof(AdvancedUnitSettings),       // class
                                        new PropertyMetadata(
                                        new ObservableCollection<AesStatus>()));

        /// <summary> Dependency property for the AES4 Status Collection </summary>
        public static readonly DependencyProperty AES4StatusColProperty =
            DependencyProperty.Register("AES4StatusCol",    // value
                                        typeof(ObservableCollection<AesStatus>),     // type
                                        typeof(AdvancedUnitSettings),       // class
                                        new PropertyMetadata(
                                        new ObservableCollection<AesStatus>()));


		/// <summary> Dependency property for the AES5 Status Collection </summary>
		public static readonly DependencyProperty AES5StatusColProperty =
			DependencyProperty.Register("AES5StatusCol",    // value
										typeof(ObservableCollection<AesStatus>),     // type
										typeof(AdvancedUnitSettings),       // class
										new PropertyMetadata(
										new ObservableCollection<AesStatus>()));

		/// <summary> Dependency property for the AES6 Status Collection </summary>
		public static readonly DependencyProperty AES6StatusColProperty =
			DependencyProperty.Register("AES6StatusCol",    // value
										typeof(ObservableCollection<AesStatus>),     // type
										typeof(AdvancedUnitSettings),       // class
										new PropertyMetadata(
										new ObservableCollection<AesStatus>()));

		/// <summary> Dependency property for the AES7 Status Collection </summary>
		public static readonly DependencyProperty AES7StatusColProperty =
			DependencyProperty.Register("AES7StatusCol",    // value
										typeof(ObservableCollection<AesStatus>),     // type
										typeof(AdvancedUnitSettings),       // class
										new PropertyMetadata(
										new ObservableCollection<AesStatus>()));

		/// <summary> Dependency property for the AES8 Status Collection </summary>
		public static readonly DependencyProperty AES8StatusColProperty =
			DependencyProperty.Register("AES8StatusCol",    // value
										typeof(ObservableCollection<AesStatus>),     // type
										typeof(AdvancedUnitSettings),       // class
										new PropertyMetadata(
										new ObservableCollection<AesStatus>()));

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvancedUnitSettings() {
            // Builds the visual tree from the XAML. The dependency property defaults are already
            // in place when this runs.
            InitializeComponent();
        }

        /// <summary>
        /// SleepTimerDisable Property
        /// </summary>
        public Boolean? SleepTimerDisable {
            // Nullable so that a three-state check box can bind to it. The registered default is
            // null.
            get { return (Boolean?)GetValue(SleepTimerDisableProperty); }
            set { SetValue(SleepTimerDisableProperty, value); }
        }
        /// <summary>
        /// SleepTimeoutHour Property
        /// </summary>
        public String SleepTimeoutHour {
            // Held as text with a default of "00". No range or digit check is made on the value
            // here.
            get { return (String)GetValue(SleepTimeoutHourProperty); }
            set { SetValue(SleepTimeoutHourProperty, value); }
        }

        /// <summary>
        /// SleepTimeoutMinute Property
        /// </summary>
        public String SleepTimeoutMinute {
            // Held as text with a default of "00", like SleepTimeoutHour.
            get { return (String)GetValue(SleepTimeoutMinuteProperty); }
            set { SetValue(SleepTimeoutMinuteProperty, value); }
        }

        /// <summary>
        /// AES1StatusCol Property
        /// </summary>
        public ObservableCollection<AesStatus> AES1StatusCol {
            // The default collection in PropertyMetadata is a single instance shared by every
            // AdvancedUnitSettings. Assign a new collection per control when the controls must not
            // share contents. The same applies to AES2 through AES8.
            get { return (ObservableCollection<AesStatus>)GetValue(AES1StatusColProperty); }
            set { SetValue(AES1StatusColProperty, value); }
        }

        /// <summary>
        /// AES2StatusCol Property
        /// </summary>
        public ObservableCollection<AesStatus> AES2StatusCol {
            // Follows the AES1 pattern. The default collection is shared across instances.
            get { return (ObservableCollection<AesStatus>)GetValue(AES2StatusColProperty); }
            set { SetValue(AES2StatusColProperty, value); }
        }

        /// <summary>
        /// AES3StatusCol Property
        /// </summary>
        public ObservableCollection<AesStatus> AES3StatusCol {
            get { return (ObservableCollection<AesStatus>)GetValue(AES3StatusColProperty); }
            set { SetValue(AES3StatusColProperty, value); }
        }

        /// <summary>
        /// AES4StatusCol Property
        /// </summary>
        public ObservableCollection<AesStatus> AES4StatusCol {
            get { return (ObservableCollection<AesStatus>)GetValue(AES4StatusColProperty); }
            set { SetValue(AES4StatusColProperty, value); }
        }

		/// <summary>
		/// AES5StatusCol Property
		/// </summary>
		public ObservableCollection<AesStatus> AES5StatusCol {
			// AES5 through AES8 follow the same pattern as AES1 through AES4, each with its own
			// shared default collection.
			get { return (ObservableCollection<AesStatus>)GetValue( AES5StatusColProperty ); }
			set { SetValue( AES5StatusColProperty, value ); }
		}

		/// <summary>
		/// AES6StatusCol Property
		/// </summary>
		public ObservableCollection<AesStatus> AES6StatusCol {
			get { return (ObservableCollection<AesStatus>)GetValue( AES6StatusColProperty ); }
			set { SetValue( AES6StatusColProperty, value ); }
		}

		/// <summary>
		/// AES7StatusCol Property
		/// </summary>
		public ObservableCollection<AesStatus> AES7StatusCol {
			get { return (ObservableCollection<AesStatus>)GetValue( AES7StatusColProperty ); }
			set { SetValue( AES7StatusColProperty, value ); }
		}

		/// <summary>
		/// AES8StatusCol Property
		/// </summary>
		public ObservableCollection<AesStatus> AES8StatusCol {
			get { return (ObservableCollection<AesStatus>)GetValue( AES8StatusColProperty ); }
			set { SetValue( AES8StatusColProperty, value ); }
		}

        /// <summary>
        /// Inverts the check box state by hand. A null (indeterminate) state counts as checked and
        /// becomes false.
        /// </summary>
        private void DstObservedClick(object sender, RoutedEventArgs e) {
            // The current state is read before it is written, so that the new state is always the
            // opposite of it.
            Boolean? isChecked = DstObservedCheckBox.IsChecked;
            if (isChecked == false) {
                DstObservedCheckBox.IsChecked = true;
            }
            else {
                DstObservedCheckBox.IsChecked = false;
            }
        }

        // filter out unwanted characters commonly used as delimiters
        private void Filter_TextChanged(object sender, TextChangedEventArgs e) {

            // if we don't do this the cursor will move to the end of the line, in this SW we can live
            // without blocking the key strokes
            TextBox myTb = (TextBox)sender;
            // The caret position is saved because replacing Text would move the caret to the end
            // of the line.
            int myCaret = myTb.SelectionStart;

            // Removes tab, pipe and slash. For example, "1/2" becomes "12". The second TextChanged
            // raised by this assignment finds nothing more to remove.
            myTb.Text = Regex.Replace(myTb.Text, "[\t|/]", "");

            // set the cursor position back to where it was before the replace
            myTb.SelectionStart = myCaret;

            // forces a source update
            var expression = myTb.GetBindingExpression(TextBox.TextProperty);
            // Pushes the filtered text to the source immediately instead of waiting for the
            // binding's own update trigger. Text must be bound here, because GetBindingExpression
            // returns null for an unbound property.
            expression.UpdateSource();
        }


    }
}
