using System;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace JSD100MA.DefaultSkin.Controls
{
    /// <summary>
    /// Interaction logic for IntegerTextBox.xaml
    /// </summary>
    public class IntegerTextBox : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal IntegerTextBox This;

        internal System.Windows.Controls.TextBox InputText;
        internal System.Windows.Controls.Primitives.RepeatButton IncreaseValue;
        internal System.Windows.Controls.Primitives.RepeatButton DecreaseValue;

        private bool _contentLoaded;

        private const int smallChange = 1;
        private const int largeChange = 10;
        
        public IntegerTextBox()
        {
            this.InitializeComponent();

            this.MaxValue = 1000;
            this.MinValue = 0;
        }



        private void NewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !NumericCharChecker(e.Text);
            base.OnPreviewTextInput(e);
        }

        private bool NumericCharChecker(String str)
        {
            foreach (char c in str)
            {
                if (!(Char.IsNumber(c)))
                    return false;
            }

            return true;
        }

        private void InputTextIncrementValue(object sender, RoutedEventArgs e)
        {
            this.IncrementValue(largeChange);
        }
        private void InputTextDecreaseValue(object sender, RoutedEventArgs e)
        {
            this.DecrementValue(largeChange);
        }

        private void InputText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (e.Key == Key.Up)
                    this.IncrementValue(smallChange); //no need to check for valid input again, we want to keep the text the way it already was if the new one is invalid
                if (e.Key == Key.Down)
                    this.DecrementValue(smallChange);

                e.Handled = true;
            }
        }


      private void InputText_TextChanged(object sender, TextChangedEventArgs e)
      {
         if (InputText.Text.Length == 0)
         {
            InputText.Text = MinValue.ToString();
            return;
         }
         int val;
         if (int.TryParse(InputText.Text, out val))
         {
            if (val < MinValue || val > MaxValue)
            {
               InputText.Foreground = Brushes.Red;
            }
            else if ((val > MinValue && val < MaxValue) || InputText.Foreground == Brushes.Red)
            {
               InputText.Foreground = Brushes.Black;
            }

            InputText.Text = val.ToString(); //this is needed to get rid of leading zeroes
         }
         else
         {
            InputText.Foreground = Brushes.Red;
         }
      }

        private void InputText_LostFocus(object sender, RoutedEventArgs e)
        {
            int val;
            if (int.TryParse(InputText.Text, out val))
            {
                if (val > MaxValue)
                {
                    InputText.Foreground = Brushes.Blue;
                    InputText.Text = MaxValue.ToString();
                }
                if (val < MinValue)
                {
                    InputText.Foreground = Brushes.Blue;
                    InputText.Text = MinValue.ToString();
                }
            }
        }

        private void IncrementValue(int incBy)
        {
            int val;
            if (int.TryParse(InputText.Text, out val))
            {
                val += incBy;
                if (val > MaxValue)
                    val = MaxValue;

                InputText.Text = val.ToString();
            }
        }
        private void DecrementValue(int decBy)
        {
            int val;
            if (int.TryParse(InputText.Text, out val))
            {
                val -= decBy;
                if (val < MinValue)
                    val = MinValue;

                InputText.Text = val.ToString();
            }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("TextValue",
        typeof(string),
        typeof(IntegerTextBox));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label",
        typeof(string),
        typeof(IntegerTextBox));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue",
        typeof(int),
        typeof(IntegerTextBox));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue",
        typeof(int),
        typeof(IntegerTextBox));

        public string TextValue
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void InitializeComponent()
    {
        if (this._contentLoaded)
        {
          return;
        }
        this._contentLoaded = true;
        System.Uri resourceLocater = new System.Uri("/JSD100MA;component/defaultskin/controls/integertextbox.xaml", System.UriKind.Relative);

#line 1 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Controls\IntegerTextBox.xaml"
        System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          this.This = ((IntegerTextBox)(target));
          return;
        case 2:
          this.InputText = ((System.Windows.Controls.TextBox)(target));

#line 13 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Controls\IntegerTextBox.xaml"
          this.InputText.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.NewTextInput);

#line default
#line hidden

#line 14 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Controls\IntegerTextBox.xaml"
          this.InputText.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.InputText_PreviewKeyDown);

#line default
#line hidden

#line 15 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Controls\IntegerTextBox.xaml"
          this.InputText.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.InputText_TextChanged);

#line default
#line hidden

#line 16 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Controls\IntegerTextBox.xaml"
          this.InputText.LostFocus += new System.Windows.RoutedEventHandler(this.InputText_LostFocus);

#line default
#line hidden
          return;
        case 3:
          this.IncreaseValue = ((System.Windows.Controls.Primitives.RepeatButton)(target));

#line 18 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Controls\IntegerTextBox.xaml"
          this.IncreaseValue.Click += new System.Windows.RoutedEventHandler(this.InputTextIncrementValue);

#line default
#line hidden
          return;
        case 4:
          this.DecreaseValue = ((System.Windows.Controls.Primitives.RepeatButton)(target));

#line 20 "..\..\..\..\Generated\JSD100MA\Fentetia\DefaultSkin\Controls\IntegerTextBox.xaml"
          this.DecreaseValue.Click += new System.Windows.RoutedEventHandler(this.InputTextDecreaseValue);

#line default
#line hidden
          return;
      }
      this._contentLoaded = true;
    }
  }
}
