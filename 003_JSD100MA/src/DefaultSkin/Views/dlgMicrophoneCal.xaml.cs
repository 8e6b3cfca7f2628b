/*
 * Code-behind for the microphone calibration dialog. Its buttons run the CloseDialog,
 * MicLibrarySave and MicLibraryOpen commands, each with a null parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSD100MALib;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
	/// <summary>
	/// Interaction logic for DlgMicrophoneCal.xaml
	/// </summary>
	public partial class DlgMicrophoneCal : UserControl
	{
		/// <summary>
		/// Set on Loaded from DataContext, and null if the DataContext is not a UnitControl.
		/// </summary>
		private UnitControl _UnitControl;
		public DlgMicrophoneCal()
		{
			InitializeComponent();
		}

		#region Event Handlers

		void DlgMicrophoneCalLoaded(Object sender, RoutedEventArgs e)
		{
			_UnitControl = DataContext as UnitControl;
		}
		void OnCloseBtn(Object sender, RoutedEventArgs e)
		{
			((ICommand)Commands.CloseDialog).Execute(null);
		}
		void SaveBtn_OnClick(Object sender, RoutedEventArgs e)
		{
			((ICommand)Commands.MicLibrarySave).Execute(null);
		}

		void OpenFileBtn_OnClick(Object sender, RoutedEventArgs e)
		{
			((ICommand)Commands.MicLibraryOpen).Execute(null);
		}
		#endregion
	}
}
