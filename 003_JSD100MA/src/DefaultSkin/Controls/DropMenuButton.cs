/*
 * A toggle button that opens its DropDown context menu just below itself. Its IsChecked is bound
 * to the menu's IsOpen, so the button looks pressed while the menu is open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using JSD100MA;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Controls
{
    public class DropMenuButton : ToggleButton
    {
        public DropMenuButton()
            : base()
        {
            Binding dropDownBinding = new Binding("DropDown.IsOpen");
            dropDownBinding.Source = this;
            SetBinding(ToggleButton.IsCheckedProperty, dropDownBinding);
        }

        /// <summary>
        /// Replaces the base toggling, so IsChecked changes only through the binding; with no
        /// DropDown a click does nothing.
        /// </summary>
        protected override void OnClick()
        {
            if (DropDown != null)
            {
                DropDown.PlacementTarget = this;
                DropDown.Placement = PlacementMode.Bottom;
                DropDown.IsOpen = true;
            }
        }

        public static readonly DependencyProperty DropDownProperty = DependencyProperty.Register(
            "DropDown", typeof(ContextMenu), typeof(DropMenuButton), new UIPropertyMetadata(null));

        public ContextMenu DropDown
        {
            get { return (ContextMenu)GetValue(DropDownProperty); }
            set { SetValue(DropDownProperty, value); }
        }

    }
}
