using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JSD100MA
{
    /// <summary>
    /// One file type offered by a CommonDialog: the text shown and the extension, without a dot.
    /// </summary>
    public class FilterEntry
    {
        public FilterEntry(string display, string extension)
        {
            Display = display;
            Extension = extension;
        }

        public string Display { get; private set; }

        public string Extension { get; private set; }

        /// <summary>
        /// The entry in the framework's filter syntax, e.g. "Text files|*.txt".
        /// </summary>
        public override string ToString()
        {
            return Display + "|*." + Extension;
        }
    }

    /// <summary>
    /// Wraps the framework's open and save file dialogs. FileName holds the chosen file after a
    /// Show call returns true.
    /// </summary>
    public class CommonDialog
    {
        public CommonDialog()
        {
            Filter = new List<FilterEntry>();
        }

        /// <summary>
        /// The file types offered, in order; the first is selected when the dialog opens.
        /// </summary>
        public List<FilterEntry> Filter { get; private set; }

        public string DefaultExtension { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }

        public bool ShowOpen(Window owner)
        {
            return Show(new Microsoft.Win32.OpenFileDialog(), owner);
        }

        public bool ShowSave(Window owner)
        {
            return Show(new Microsoft.Win32.SaveFileDialog(), owner);
        }

        private bool Show(Microsoft.Win32.FileDialog dialog, Window owner)
        {
            dialog.Filter = string.Join("|", Filter.Select(entry => entry.ToString()));
            dialog.DefaultExt = DefaultExtension;
            dialog.InitialDirectory = InitialDirectory;
            dialog.FileName = FileName;
            if (dialog.ShowDialog(owner) != true)
            {
                return false;
            }
            FileName = dialog.FileName;
            return true;
        }
    }
}
