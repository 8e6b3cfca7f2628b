/*
 * Decides whether each HIVISources choice is shown for the current Format, from a multi-binding of
 * the source and the Format. Each source is tested against the Format's FormatType, and InputType
 * also counts when the FormatType is FormatUser1 or FormatUser2. Three groups of sources share
 * tests: LRC_R alone; LRC_CH_8, CH_7_8 and LRC_LFE; and LRC_AES_16 and AES_15_16. A failed test,
 * or a source not listed, gives Collapsed, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    public class HIVIAvailConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Does this format have HIVI functionality?
            JSD100MALib.Model.Format.HIVISources hivi = (JSD100MALib.Model.Format.HIVISources)values[0];
            // Every case reads format without a null check, so values[1] must be a Format.
            JSD100MALib.Model.Format format = values[1] as JSD100MALib.Model.Format;
            // values[0] is cast directly, with no null or string guard, so it must already be a
            // HIVISources value.
            switch (hivi)
            {
                // LRC_R is the exact complement of LRC_CH_8. It is shown only when the format is
                // neither Dig4 nor Analog1, and is not a user format fed from either of those
                // inputs.
                case Format.HIVISources.LRC_R:
                    // For user formats InputType is checked, and for other formats it is ignored.
                    // For example, FormatUser1 with InputType FormatAnalog2 matches none of the
                    // exclusions, so LRC_R is Visible. FormatUser1 with InputType FormatDig4 is
                    // excluded, so LRC_R is Collapsed.
                    if (format.FormatType != Format.Formats.FormatDig4 &&
                        format.FormatType != Format.Formats.FormatAnalog1 &&
                       !(format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatDig4) &&
                       !(format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatDig4) &&
                       !(format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatAnalog1) &&
                       !(format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatAnalog1))

                    {
                        return Visibility.Visible;
                    }
                    break;

                // Dig4, Analog1, or a user format whose input is Dig4 or Analog1.
                // LRC_CH_8, CH_7_8 and LRC_LFE share this same test, so changing one
                // set of formats means changing all three.
                case Format.HIVISources.LRC_CH_8:
                    // For example, FormatUser2 with InputType FormatAnalog1 is Visible here and
                    // Collapsed for LRC_R. For any format, exactly one of these two sources is
                    // shown.
                    if (format.FormatType == Format.Formats.FormatDig4 ||
                        format.FormatType == Format.Formats.FormatAnalog1 ||
                       (format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatDig4) ||
                       (format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatDig4) ||
                       (format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatAnalog1) ||
                       (format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatAnalog1))
                    {
                        return Visibility.Visible;
                    }
                    break;

                // LRC_AES_16 and AES_15_16 share a narrower test: Dig4 only, directly or as the
                // input to a user format. Analog1-based formats hide these two.
                case Format.HIVISources.LRC_AES_16:
                    // For example, FormatAnalog1, or FormatUser1 fed from FormatAnalog1, gives
                    // Collapsed here while LRC_CH_8 is Visible.
                    if (format.FormatType == Format.Formats.FormatDig4 ||
                       (format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatDig4) ||
                       (format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatDig4))
                    {
                        return Visibility.Visible;
                    }
                    break;

                // Same test as LRC_CH_8 above.
                case Format.HIVISources.CH_7_8:
                    if (format.FormatType == Format.Formats.FormatDig4 ||
                        format.FormatType == Format.Formats.FormatAnalog1 ||
                       (format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatDig4) ||
                       (format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatDig4) ||
                       (format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatAnalog1) ||
                       (format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatAnalog1))

                    {
                        return Visibility.Visible;
                    }
                    break;

                // Same Dig4-only test as LRC_AES_16 above.
                case Format.HIVISources.AES_15_16:
                    if (format.FormatType == Format.Formats.FormatDig4 ||
                       (format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatDig4) ||
                       (format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatDig4))

                    {
                        return Visibility.Visible;
                    }
                    break;

                // Same test as LRC_CH_8 above.
                case Format.HIVISources.LRC_LFE:
                    if (format.FormatType == Format.Formats.FormatDig4 ||
                        format.FormatType == Format.Formats.FormatAnalog1 ||
                       (format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatDig4) ||
                       (format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatDig4) ||
                       (format.FormatType == Format.Formats.FormatUser1 && format.InputType == Format.Formats.FormatAnalog1) ||
                       (format.FormatType == Format.Formats.FormatUser2 && format.InputType == Format.Formats.FormatAnalog1))

                    {
                        return Visibility.Visible;
                    }
                    break;

                // Any HIVISources value without a case here stays hidden.
                default:
                    break;
            }


            // Reached by every failed test and by the default case.
            return Visibility.Collapsed;

        }


        /// <summary>
        /// Visibility cannot be mapped back to a source, so the binding must be one-way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Unable to ConvertBack (HIVIAvailConverter)");
        }
    }
}
