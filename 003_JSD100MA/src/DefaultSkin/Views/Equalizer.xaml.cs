/*
 * Code-behind for the equalizer view. Picking a channel in channelSelect makes it the active
 * generator channel in the Auditorium's config, and showing the view again reapplies that choice.
 * Each band is a list item that holds a Slider. Left and Right keys move focus between bands and
 * then put focus on the band's slider. A mouse press on a slider selects its band, using the
 * container generator stored on Loaded and cleared on Unloaded. Gain values snap to half steps,
 * and the EQ set is saved whenever the pointer leaves the band container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using JSD100MA.Properties;
using JSD100MALib;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
	public partial class Equalizer 
	{
		/// <summary>
		/// Null while the graphic EQ is unloaded; band_PreviewMouseDown checks for null before
		/// using it.
		/// </summary>
		private ItemContainerGenerator _itemsGenerator;

		public Equalizer()
		{
			InitializeComponent();
			this.channelSelect.SelectionChanged += new SelectionChangedEventHandler(channelSelect_SelectionChanged);
		}

		/// <summary>
		/// Registered under the name "SelectedBand"; bindings must use that name.
		/// </summary>
		public static readonly DependencyProperty SelectedBandProperty = DependencyProperty.Register("SelectedBand", typeof(Int32), typeof(Equalizer));

		/// <summary> Depth-first search for the first descendant of the given type </summary>
		/// <param name="element">The element whose descending visual tree is to be traversed</param>
		/// <param name="type">Type name of the child to be found</param>
		/// <returns>The first matching element in the visual tree</returns>
		private static FrameworkElement FindFrameworkChild(FrameworkElement element, Type type)
		{
			FrameworkElement frameworkElement;

			// Depth-first, pre-order: a child is tested before its own descendants and before its
			// later siblings. The match uses the exact runtime type, so a subclass of the given
			// type is not found.
			for (Int32 childIndex = 0; childIndex < VisualTreeHelper.GetChildrenCount(element); childIndex++)
			{
				frameworkElement = VisualTreeHelper.GetChild(element, childIndex) as FrameworkElement;

				if (frameworkElement.GetType() == type)
				{
					return frameworkElement;
				}
				else
				{
					FrameworkElement subFrameworkElement = FindFrameworkChild(frameworkElement, type);
					if (subFrameworkElement != null)
					{
						return subFrameworkElement;
					}
				}
			}

			return null;
		}

		private void bandPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Focus lands on the ListBoxItem first, so the slider inside it is then looked up and
			// focused. This lets the next arrow key act on the slider.
			if (Keyboard.FocusedElement != null)
			{
				FrameworkElement element = Keyboard.FocusedElement as FrameworkElement;

				if (e.Key == Key.Left || e.Key == Key.Right)
				{
					Boolean focusMoved = false;
					if (e.Key == Key.Left)
					{
						focusMoved = element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
					}
					if (e.Key == Key.Right)
					{
						focusMoved = element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
					}
					if (focusMoved)
					{
						ListBoxItem bandContainer = Keyboard.FocusedElement as ListBoxItem;
						if (bandContainer != null)
						{
							Slider slider = FindFrameworkChild(bandContainer, typeof(Slider)) as Slider;
							if (slider != null)
							{
								slider.Focus();
							}
						}
					}
					// Left and Right are marked handled even when focus did not move. This stops
					// the preview keystroke from reaching the focused slider, so those keys never
					// change a band's value.
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// EQ_IsVisibleChanged also calls this with null event args; it reads only channelSelect,
		/// so the args are never needed.
		/// </summary>
		private void channelSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Auditorium auditorium = channelSelect.DataContext as Auditorium;
			Channel channel = channelSelect.SelectedItem as Channel;
			auditorium.Config.ChannelsCol.ChangeActiveGeneratorChannel(channel);
		}

		/// <summary>
		/// Snaps the gain to the nearest half step and leaves exact ±0.5 fractions alone. For
		/// example 3.25 becomes 3, 3.6 becomes 3.5, 3.9 becomes 4, and -2.7 becomes -2.5. A value
		/// that is already snapped maps to itself.
		/// </summary>
		private void GainSliderValueChange(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			double gain = e.NewValue;
			double wholePart = Math.Truncate(gain);
			double fraction = gain - wholePart;
			if (fraction != 0.5 && fraction != -0.5)
			{
				if (fraction > 0)
				{
					if (fraction < 0.3)
					{
						fraction = 0;
					}
					else if (fraction < 0.8)
					{
						fraction = 0.5;
					}
					else
					{
						fraction = 1;
					}
				}
				else
				{
					if (fraction > -0.3)
					{
						fraction = 0;
					}
					else if (fraction > -0.8)
					{
						fraction = -0.5;
					}
					else
					{
						fraction = -1;
					}

				}
			}
			channelGain.Value = wholePart + fraction;
		}

		private void EQ_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((Boolean)e.NewValue)
			{
				this.channelSelect_SelectionChanged(channelSelect, null);
			}
		}

		private void graphicEQ_Loaded(object sender, RoutedEventArgs e)
		{
			ItemsControl itemsControl = sender as ItemsControl;
			// Obtain the ItemContainerGenerator object behind the list view.
			_itemsGenerator = itemsControl.ItemContainerGenerator;
		}

		private void graphicEQ_Unloaded(object sender, RoutedEventArgs e)
		{
			// Reset to nothing. Do not access elements, content or properties
			// from the graphicalEQ until the graphic EQ does not loaded again.
			_itemsGenerator = null;
		}

		private void band_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (_itemsGenerator != null && _itemsGenerator.Status == GeneratorStatus.ContainersGenerated)
			{
				int i = 0;
				// Walks containers from index 0 until ContainerFromIndex stops returning a
				// ListBoxItem. It selects the first band whose first Slider descendant is the
				// pressed slider.
				while (_itemsGenerator.ContainerFromIndex(i++) is ListBoxItem currentContainer)
				{
					if (FindFrameworkChild(currentContainer, typeof(Slider)) == sender)
					{
						currentContainer.IsSelected = true;
						break;
					}
				}
			}
		}

		private void EQBandContainer_MouseLeave(object sender, MouseEventArgs e)
		{
			// Runs on every exit of the pointer from the band area, so edits are saved without an
			// explicit save step.
			Auditorium auditorium = EQBandContainer.DataContext as Auditorium;
			auditorium.Config.SaveEqSet();
		}
	}
}
