using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace JSD100MA.DefaultSkin.Views
{
	public class DlgAdvancedComm : UserControl, IComponentConnector
	{
		internal GroupBox timeoutsGroup;

		internal GroupBox statusGroup;

		private bool _contentLoaded;

		public DlgAdvancedComm()
		{
			InitializeComponent();
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocater = new Uri("/JSD100MA;component/defaultskin/views/dlgadvancedcomm.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocater);
			}
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				timeoutsGroup = (GroupBox)target;
				break;
			case 2:
				statusGroup = (GroupBox)target;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}
	}
}
