/*
 * Toolbar code-behind adding two string dependency properties, ChnlConfigBtnText and
 * HeadroomBtnText, which XAML can set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for Toolbar.xaml
    /// </summary>
    public partial class Toolbar
    {
        public Toolbar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered as ChnlConfigBtnText, so XAML and bindings must use that name.
        /// </summary>
        public static readonly DependencyProperty ChnlConfigBtnTextProperty =
            DependencyProperty.Register("ChnlConfigBtnText", typeof(string), typeof(Toolbar));
        /// <summary>
        /// Bindings bypass this wrapper and use the registered property directly, so extra logic
        /// here would not run for them.
        /// </summary>
        public string ChnlConfigBtnText
        {
            get { return (string)GetValue(ChnlConfigBtnTextProperty); }
            set { SetValue(ChnlConfigBtnTextProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so its value is null until set or bound.
        /// </summary>
        public static readonly DependencyProperty HeadroomBtnTextProperty =
            DependencyProperty.Register("HeadroomBtnText", typeof(string), typeof(Toolbar));
        public string HeadroomBtnText
        {
            get { return (string)GetValue(HeadroomBtnTextProperty); }
            set { SetValue(HeadroomBtnTextProperty, value); }
        }
    }
}
