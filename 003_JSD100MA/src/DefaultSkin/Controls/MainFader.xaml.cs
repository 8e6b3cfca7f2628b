using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows;

namespace JSD100MA.DefaultSkin.Controls
{
	public partial class MainFader : UserControl
	{
		/// <summary>
		/// Period in milliseconds between pushes of the slider value to its source while the fader
		/// is held or a key is down.
		/// </summary>
		private const int UpdateInterval = 250;
		private SynchronizationContext _syncContext;
		private Timer _updateTimer;
		/// <summary>
		/// True from a press to its release; read and written only on the UI thread.
		/// </summary>
		private bool _held;

		public MainFader()
		{
			InitializeComponent();
			// Created stopped; a mouse or key press starts it and release stops it, so the bound
			// value updates during a drag without updating on every tick.
			_updateTimer = new Timer((a) => UpdateTimer(), null, Timeout.Infinite, Timeout.Infinite);
			levelDisplay.Loaded += new RoutedEventHandler(levelDisplay_Loaded);
		}

		void levelDisplay_Loaded(object sender, RoutedEventArgs e)
		{
			levelDisplay.Clip = new RectangleGeometry(new Rect(levelDisplay.RenderSize), 10, 10);
		}

		private void mainFader_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Captured on the UI thread so the timer callback, which runs on a pool thread, can
			// marshal the binding update back to it.
			_syncContext = SynchronizationContext.Current;
			_held = true;
			_updateTimer.Change(0, Timeout.Infinite);
		}

		private void mainFader_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			_held = false;
			_updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
			// Final push so the value at release reaches the source even if it fell between timer
			// ticks.
			UpdateFaderSource();
		}

		private void mainFader_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Auto-repeat key events would restart the timer at zero on every repeat.
			if (!e.IsRepeat)
			{
				_syncContext = SynchronizationContext.Current;
				_held = true;
				_updateTimer.Change(0, Timeout.Infinite);
			}
		}

		private void mainFader_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			_held = false;
			_updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
			UpdateFaderSource();
		}

		private void UpdateTimer()
		{
			// Send blocks until the UI thread has updated the source, and only then is the next
			// tick scheduled, so ticks never overlap. The next tick is scheduled on the UI thread
			// and only while still held, so a release that came first is not undone.
			_syncContext.Send((a) =>
			{
				UpdateFaderSource();
				if (_held)
					_updateTimer.Change(UpdateInterval, Timeout.Infinite);
			}, null);
		}

		private void UpdateFaderSource()
		{
			mainFader.GetBindingExpression(Slider.ValueProperty).UpdateSource();
		}
	}
}
