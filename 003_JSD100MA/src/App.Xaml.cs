/*
 * Starts the application behind a splash screen and keeps it running past UI-thread exceptions by
 * marking them handled and logging them through the shared data source.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using JSD100MALib.Model;

namespace JSD100MA
{
    public partial class App
    {
        public App()
        {

        }

        private void app_Startup(object sender, StartupEventArgs e)
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Log the exception once the current dispatcher operation has finished
            SynchronizationContext.Current.Post(a =>
                JSDDataSource.Instance.LogException(e.Exception),
                null);
            // Marking the exception handled stops WPF from shutting the application down.
            e.Handled = true;
        }

        // Just to make the Splashscreen work with Visual Studio
        [System.STAThread()]
        public static void Main()
        {
            var splash = new SplashScreen("images/jsd100.png");
            // Passing true makes the splash screen close itself once the application has loaded.
            splash.Show(true);

            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
