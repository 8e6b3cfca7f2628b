using System.IO;
using System.Windows;
using System.Windows.Input;
using JSD100MALib.Model;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for CrossoverLoadDialog.xaml
    /// </summary>
    public partial class CrossoverLoadDialog : Window
    {
        /// <summary>
        /// Constructor; the caller sets the Config as DataContext.
        /// </summary>
        public CrossoverLoadDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view's Open button raises SpeakerLibrary: the user picks the speaker file to load
        /// instead of the default one.
        /// </summary>
        void SpeakerLibrary_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Config config = this.DataContext as Config;
            CommonDialog dlg = new CommonDialog();
            dlg.Filter.Add(new FilterEntry(Properties.Resources.IniFileType, Properties.Resources.IniFileType));
            dlg.DefaultExtension = Properties.Resources.IniFileType;
            dlg.InitialDirectory = Path.GetDirectoryName(config.SpkrLibFilePathName);
            if (dlg.ShowOpen(this))
            {
                config.SpkrLibFilePathName = dlg.FileName;
            }
        }

        /// <summary>
        /// called when the user requests the dialog to close
        /// </summary>
        void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
    }
}
