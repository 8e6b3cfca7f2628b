using System;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace JSD100MA.DefaultSkin.Views {
    
    public class Formats : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.Border CurrentFormatBinding;
        
        internal System.Windows.Controls.Slider inputTrim;
        
        internal System.Windows.Controls.ListBox faderPreset;
        
        internal System.Windows.Controls.Slider presetLevel;
        
        internal System.Windows.Controls.Slider inputDelay;
        
        internal System.Windows.Controls.TextBox EQSetInputNameTextBox;
        
        internal System.Windows.Controls.ListBox eqsetselection;
        
        internal System.Windows.Controls.ListBox bsSource;
        
        internal System.Windows.Controls.ListBox lcrcSourcelb;
        
        internal System.Windows.Controls.ListBox hiviSource;
        
        internal System.Windows.Controls.ListBox audioDecode;
        
        private bool _contentLoaded;
        
        public Formats() {
            this.InitializeComponent();
        }
        
        private void InputSelect_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            this.bsSource.Items.Refresh();
            this.hiviSource.Items.Refresh();
            this.audioDecode.Items.Refresh();
            this.eqsetselection.Items.Refresh();
        }
        
        private void Filter_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            System.Windows.Controls.TextBox textBox = ((System.Windows.Controls.TextBox)(sender));
            int caretIndex = textBox.SelectionStart;
            textBox.Text = System.Text.RegularExpressions.Regex.Replace(textBox.Text, "[\t|/]", "");
            textBox.SelectionStart = caretIndex;
            System.Windows.Data.BindingExpression binding = textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            binding.UpdateSource();
        }
        
        private void EQSetInputName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            System.Windows.Controls.TextBox textBox = ((System.Windows.Controls.TextBox)(sender));
            int caretIndex = textBox.SelectionStart;
            textBox.Text = System.Text.RegularExpressions.Regex.Replace(textBox.Text, "[^0-9a-zA-Z., ]", "");
            textBox.SelectionStart = caretIndex;
            this.eqsetselection.Items.Refresh();
        }
        
        private void DI84InstalledCheckBox_Changed(object sender, System.Windows.RoutedEventArgs e) {
            this.audioDecode.Items.Refresh();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/JSD100MA;component/defaultskin/views/formats.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.CurrentFormatBinding = ((System.Windows.Controls.Border)(target));
                return;
            case 2:
                this.inputTrim = ((System.Windows.Controls.Slider)(target));
                return;
            case 3:
                this.faderPreset = ((System.Windows.Controls.ListBox)(target));
                return;
            case 4:
                this.presetLevel = ((System.Windows.Controls.Slider)(target));
                return;
            case 5:
                this.inputDelay = ((System.Windows.Controls.Slider)(target));
                return;
            case 6:
                
                #line 213 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Views\Formats.xaml"
                ((System.Windows.Controls.TextBox)(target)).TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.Filter_TextChanged);
                
                #line default
                #line hidden
                return;
            case 7:
                this.EQSetInputNameTextBox = ((System.Windows.Controls.TextBox)(target));

                #line 224 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Views\Formats.xaml"
                this.EQSetInputNameTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.Filter_TextChanged);
                
                #line default
                #line hidden
                return;
            case 8:
                
                #line 228 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Views\Formats.xaml"
                ((System.Windows.Controls.TextBox)(target)).TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.EQSetInputName_TextChanged);
                
                #line default
                #line hidden
                return;
            case 9:
                this.eqsetselection = ((System.Windows.Controls.ListBox)(target));
                return;
            case 10:
                this.bsSource = ((System.Windows.Controls.ListBox)(target));
                return;
            case 11:
                this.lcrcSourcelb = ((System.Windows.Controls.ListBox)(target));
                return;
            case 12:

                #line 249 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Views\Formats.xaml"
                ((System.Windows.Controls.ListBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.InputSelect_SelectionChanged);
                
                #line default
                #line hidden
                return;
            case 13:
                this.hiviSource = ((System.Windows.Controls.ListBox)(target));
                return;
            case 14:
                this.audioDecode = ((System.Windows.Controls.ListBox)(target));
                return;
            case 15:

                #line 263 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Views\Formats.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.DI84InstalledCheckBox_Changed);

                #line default
                #line hidden

                #line 264 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Views\Formats.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.DI84InstalledCheckBox_Changed);
                
                #line default
                #line hidden
                return;
            }
            this._contentLoaded = true;
        }
    }
}
