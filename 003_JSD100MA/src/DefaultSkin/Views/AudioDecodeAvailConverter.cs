/*
 * Decides whether an audio decode option is shown, from a multi-binding whose first value is the
 * decode and whose second is the current Format. Left-Right, Left-Center-Right and Simple Matrix
 * are always visible. Active Matrix is visible only when the Format says a DI84 is installed and
 * one of the listed sources is selected. Every other case is collapsed, and ConvertBack throws, so
 * the binding can only run one way.
 */
using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    public class AudioDecodeAvailConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Determine Audio decode visibility
            JSD100MALib.Model.Format.AudioDecodes decode = (JSD100MALib.Model.Format.AudioDecodes)values[0];
            // Here `as` turns a non-Format into null, which the Active Matrix test checks for.
            // values[0] above is cast directly, so it must already be an AudioDecodes value.
            JSD100MALib.Model.Format currentFormat = values[1] as JSD100MALib.Model.Format;
            switch (decode)
            {
                case JSD100MALib.Model.Format.AudioDecodes.L_R:
                    return Visibility.Visible;

                case JSD100MALib.Model.Format.AudioDecodes.L_C_R:
                    return Visibility.Visible;

                case JSD100MALib.Model.Format.AudioDecodes.SIMPLE_MATRIX:
                    return Visibility.Visible;

                case JSD100MALib.Model.Format.AudioDecodes.ACTIVE_MATRIX:
                    // Until the list's Format is known (unset or not a Format) ActiveMatrix stays
                    // collapsed.
                    if (currentFormat != null && currentFormat.DI84Installed)
                    {
                        // Any one source match is enough, because the digital and analog sources
                        // are joined by OR. For example, a DigitalSource of COAX2 gives Visible
                        // whatever the analog source is.
                        if (currentFormat.DigitalSource == Format.DigitalSources.Digital ||
                            currentFormat.DigitalSource == Format.DigitalSources.COAX1 ||
                            currentFormat.DigitalSource == Format.DigitalSources.COAX2 ||
                            currentFormat.DigitalSource == Format.DigitalSources.TOSLINK ||
                            currentFormat.AnalogSource == Format.AnalogSources.NonSync ||
                            currentFormat.AnalogSource == Format.AnalogSources.Auxiliary)
                        {
                            return Visibility.Visible;
                        }

                    }

                    // Leaving the switch here falls through to Collapsed below.
                    break;
            }
            // Reached when Active Matrix fails its tests, and for any decode value not listed
            // above.
            return Visibility.Collapsed;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no reverse mapping from Visibility to a decode, so any two-way use fails
            // here.
            throw new Exception("Unable to ConvertBack (AudioDecodeAvailConverter)");
        }
    }
}
