using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Multi-binding converter that decides whether a hearing- or vision-impaired source option is
    /// shown for the current format. values[0] must be a HIVISources value and values[1] a Format.
    /// </summary>
    public class HIVIAvailConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Does this format have HIVI functionality?
            JSD100MALib.Model.Format.HIVISources hivi = (JSD100MALib.Model.Format.HIVISources)values[0];
            // The "as" cast gives null when values[1] is not a Format, and every case below then
            // dereferences it, so the binding must always supply a Format in the second slot.
            JSD100MALib.Model.Format format = values[1] as JSD100MALib.Model.Format;
            switch (hivi)
            {
                // BonusDecode is the exact complement of RightOneChannel. It is shown only when
                // the format is neither ProLogic2x nor DTS, and is not a 5.1Ex/7.1 format fed from
                // either of those inputs.
                case Format.HIVISources.BonusDecode:
                    if (format.FormatType != Format.Formats.DolbyProLogic2x &&
                        format.FormatType != Format.Formats.DTS &&
                       !(format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DolbyProLogic2x) &&
                       !(format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DolbyProLogic2x) &&
                       !(format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DTS) &&
                       !(format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DTS))

                    {
                        return Visibility.Visible;
                    }
                    break;

                // ProLogic2x, DTS, or a 5.1Ex/7.1 format whose input is ProLogic2x or DTS.
                // RightOneChannel, LRCLfe and FifteenSixteen share this same test, so changing one
                // set of formats means changing all three.
                case Format.HIVISources.RightOneChannel:
                    if (format.FormatType == Format.Formats.DolbyProLogic2x ||
                        format.FormatType == Format.Formats.DTS ||
                       (format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DolbyProLogic2x) ||
                       (format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DolbyProLogic2x) ||
                       (format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DTS) ||
                       (format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DTS))
                    {
                        return Visibility.Visible;
                    }
                    break;

                // LRC and SevenEight share a narrower test: ProLogic2x only, directly or as the
                // input to 5.1Ex/7.1. DTS-based formats hide these two.
                case Format.HIVISources.LRC:
                    if (format.FormatType == Format.Formats.DolbyProLogic2x ||
                       (format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DolbyProLogic2x) ||
                       (format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DolbyProLogic2x))
                    {
                        return Visibility.Visible;
                    }
                    break;

                case Format.HIVISources.LRCLfe:
                    if (format.FormatType == Format.Formats.DolbyProLogic2x ||
                        format.FormatType == Format.Formats.DTS ||
                       (format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DolbyProLogic2x) ||
                       (format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DolbyProLogic2x) ||
                       (format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DTS) ||
                       (format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DTS))

                    {
                        return Visibility.Visible;
                    }
                    break;

                case Format.HIVISources.SevenEight:
                    if (format.FormatType == Format.Formats.DolbyProLogic2x ||
                       (format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DolbyProLogic2x) ||
                       (format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DolbyProLogic2x))

                    {
                        return Visibility.Visible;
                    }
                    break;

                case Format.HIVISources.FifteenSixteen:
                    if (format.FormatType == Format.Formats.DolbyProLogic2x ||
                        format.FormatType == Format.Formats.DTS ||
                       (format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DolbyProLogic2x) ||
                       (format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DolbyProLogic2x) ||
                       (format.FormatType == Format.Formats.DolbyDigital5_1Ex && format.InputType == Format.Formats.DTS) ||
                       (format.FormatType == Format.Formats.DolbyDigital7_1 && format.InputType == Format.Formats.DTS))

                    {
                        return Visibility.Visible;
                    }
                    break;

                // Any HIVISources value not listed falls through to Collapsed. A new source stays
                // hidden until a case is added here.
                default:
                    break;
            }


            // Collapsed rather than Hidden, so an unavailable option takes no layout space.
            return Visibility.Collapsed;

        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Unable to ConvertBack (HIVIAvailConverter)");
        }
    }
}
