/*
 * Dialog for choosing the auditorium's channel configuration. The choice is kept in a pending
 * field, and each of the twelve Boolean properties reports whether the pending value equals one
 * configuration. Setting any of them to true switches the pending value and refreshes all twelve
 * bindings. The Visibility properties show or hide output options according to the unit's output
 * board. Closing with a true parameter writes the pending value back to the config; any other
 * close discards it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using JSD100MALib;
using JSD100MALib.Model;
using static JSD100MALib.Model.Config;

namespace JSD100MA.UI
{
	public partial class ChannelConfigDialog : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Supplies both the stored channel configuration and the unit's output board.
		/// </summary>
		private readonly Auditorium _auditorium;
		/// <summary>
		/// Pending selection: it starts as the stored configuration and is committed only in
		/// CloseDialog_Executed.
		/// </summary>
		private ChannelConfiguration _channelConfig;

		public ChannelConfigDialog(Auditorium auditorium)
		{
			InitializeComponent();
			_auditorium = auditorium;
			_channelConfig = _auditorium.Config.ChannelConfig;
			// The XAML binds to this dialog's own properties.
			DataContext = this;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Does nothing when nobody has subscribed.
		/// </summary>
		void RaisePropertyChanged(String name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#region Selected configuration calculated properties

		/// <summary>
		/// Every selection property follows this pattern. The getter compares against one enum
		/// value. The setter acts only on true, so a false written back never clears the selection;
		/// only choosing another option to true changes it.
		/// </summary>
		public Boolean Channels5_1
		{
			get { return _channelConfig == ChannelConfiguration.Chnls5_1; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls5_1;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean StageChannels
		{
			get { return _channelConfig == ChannelConfiguration.Chnls7_1Stage; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls7_1Stage;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean ExChannels
		{
			get { return _channelConfig == ChannelConfiguration.Chnls7_1Ex; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls7_1Ex;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean Channels5_1Biamp
		{
			get { return _channelConfig == ChannelConfiguration.Chnls5_1Biamp; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls5_1Biamp;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean Channels5_1Triamp
		{
			get { return _channelConfig == ChannelConfiguration.Chnls5_1Triamp; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls5_1Triamp;
					UpdateMenuSelection();
				}
			}
		}
		
		public Boolean Channels7_1BiampStage
		{
			get { return _channelConfig == ChannelConfiguration.Chnls7_1BiampStage; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls7_1BiampStage;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean Channels7_1TriampStage
		{
			get { return _channelConfig == ChannelConfiguration.Chnls7_1TriampStage; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls7_1TriampStage;
					UpdateMenuSelection();
				}
			}
		}

		/// <summary>
		/// The property name and its enum value differ (Channels17_1BiampEx versus
		/// Chnls7_1BiampEx). Bindings and UpdateMenuSelection use the property name.
		/// </summary>
		public Boolean Channels17_1BiampEx
		{
			get { return _channelConfig == ChannelConfiguration.Chnls7_1BiampEx; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls7_1BiampEx;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean Channels17_1TriampEx
		{
			get { return _channelConfig == ChannelConfiguration.Chnls7_1TriampEx; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls7_1TriampEx;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean Channels13_1
		{
			get { return _channelConfig == ChannelConfiguration.Chnls13_1; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls13_1;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean Channels13_1Biamp
		{
			get { return _channelConfig == ChannelConfiguration.Chnls13_1Biamp; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls13_1Biamp;
					UpdateMenuSelection();
				}
			}
		}

		public Boolean Channels13_1Triamp
		{
			get { return _channelConfig == ChannelConfiguration.Chnls13_1Triamp; }
			set
			{
				if (value)
				{
					_channelConfig = ChannelConfiguration.Chnls13_1Triamp;
					UpdateMenuSelection();
				}
			}
		}

		/// <summary>
		/// One change makes one property true and another false, so all twelve are raised. Each
		/// string must match its property name exactly, or that control keeps showing its old
		/// state.
		/// </summary>
		void UpdateMenuSelection()
		{
			RaisePropertyChanged("Channels5_1");
			RaisePropertyChanged("StageChannels");
			RaisePropertyChanged("ExChannels");
			RaisePropertyChanged("Channels5_1Biamp");
			RaisePropertyChanged("Channels5_1Triamp");
			RaisePropertyChanged("Channels7_1BiampStage");
			RaisePropertyChanged("Channels7_1TriampStage");
			RaisePropertyChanged("Channels17_1BiampEx");
			RaisePropertyChanged("Channels17_1TriampEx");
			RaisePropertyChanged("Channels13_1");
			RaisePropertyChanged("Channels13_1Biamp");
			RaisePropertyChanged("Channels13_1Triamp");
		}
		#endregion

		#region Visibility settings of output ports based on unit info
		/// <summary>
		/// Boards form tiers. Analog8, Analog16 and AES_EBU32 all show the first eight outputs. No
		/// change notification is raised for these Visibility properties, so they are read when
		/// their bindings are evaluated.
		/// </summary>
		public Visibility Analog8_Present
		{
			get
			{
				if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Analog8 ||
					_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Analog16 ||
					_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU32)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Shown for Analog16 and AES_EBU32; an Analog8 board hides these outputs.
		/// </summary>
		public Visibility Analog16_Present
		{
			get
			{
				if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Analog16 ||
					_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU32)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Uses the same board set as Analog16_Present.
		/// </summary>
		public Visibility Xcrossover_Present
		{
			get
			{
				if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Analog16 ||
					_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU32)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Shown only for the AES_EBU32 board.
		/// </summary>
		public Visibility Xcrossover_PresentStageTriamp
		{
			get
			{
				if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU32)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Shown only for the AES_EBU32 board, like Xcrossover_PresentStageTriamp.
		/// </summary>
		public Visibility Xcrossover_Present13_1
		{
			get
			{
				if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU32)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}


		#endregion

		/// <summary>
		/// The parameter must be the string "True" or "False", matched without regard to case. Any
		/// other string makes Boolean.Parse throw. The config is written before Close, and on
		/// "False" the pending selection is dropped.
		/// </summary>
		private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs arg)
		{
			if (Boolean.Parse((String)arg.Parameter))
			{
				_auditorium.Config.ChannelConfig = _channelConfig;
			}
			Close();
		}
	}
}
