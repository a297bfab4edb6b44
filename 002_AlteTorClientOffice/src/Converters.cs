/*
 * Two WPF value converters turn a link field's format-switch and render-format enum values into
 * display labels, and turn those labels back into enum values. Each direction is a plain switch,
 * so a string has to match a label exactly, including case and spacing, to round-trip. The labels
 * in Convert and in ConvertBack must be edited together.
 */
using System;
using System.Windows.Data;

namespace AlteTor.Client.Office
{

    /// <summary>
    /// Maps the four format-switch members to labels. Any other enum member gives null in Convert,
    /// and any unknown string gives null in ConvertBack rather than an enum member.
    /// </summary>
    class wordFormatSwitchToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed wordFormatSwitch, because a null value or a value of
            // another type makes this cast throw.
            switch ((WordLinkField.wordFormatSwitch)value)
            {
                case WordLinkField.wordFormatSwitch.wfsMaintainSource:
                    return "Maintain Source";
                case WordLinkField.wordFormatSwitch.wfsUseDestination:
                    return "Use Destination";
                case WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel:
                    return "Maintain Source - Excel Source";
                case WordLinkField.wordFormatSwitch.wfsUseDestinationIfExcel:
                    return "Use Destination - Excel Source";
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be non-null because ToString is called on it; for example, "Use
            // Destination" returns wfsUseDestination, while "use destination" falls through to the
            // default.
            switch (value.ToString())
            {
                case "Maintain Source":
                    return WordLinkField.wordFormatSwitch.wfsMaintainSource;
                case "Use Destination":
                    return WordLinkField.wordFormatSwitch.wfsUseDestination;
                case "Maintain Source - Excel Source":
                    return WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel;
                case "Use Destination - Excel Source":
                    return WordLinkField.wordFormatSwitch.wfsUseDestinationIfExcel;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Maps the six render formats to labels. Unlike the format-switch converter, ConvertBack turns
    /// an unrecognised string into wlfUnspecified instead of null, while Convert still returns null
    /// for wlfUnspecified or any other member.
    /// </summary>
    public class wordRenderFormatToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((WordLinkField.wordRenderFormat)value)
            {
                case WordLinkField.wordRenderFormat.wlfPicture:
                    return "Picture";
                case WordLinkField.wordRenderFormat.wlfBitmap:
                    return "Bitmap";
                case WordLinkField.wordRenderFormat.wlfHTML:
                    return "HTML";
                case WordLinkField.wordRenderFormat.wlfrtf:
                    return "Rich Text";
                case WordLinkField.wordRenderFormat.wlfText:
                    return "Text";
                case WordLinkField.wordRenderFormat.wlfUnicode:
                    return "Unicode Text";
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value.ToString())
            {
                case "Picture":
                    return WordLinkField.wordRenderFormat.wlfPicture;
                case "Bitmap":
                    return WordLinkField.wordRenderFormat.wlfBitmap;
                case "Rich Text":
                    return WordLinkField.wordRenderFormat.wlfrtf;
                case "HTML":
                    return WordLinkField.wordRenderFormat.wlfHTML;
                case "Text":
                    return WordLinkField.wordRenderFormat.wlfText;
                case "Unicode Text":
                    return WordLinkField.wordRenderFormat.wlfUnicode;
                default:
                    return WordLinkField.wordRenderFormat.wlfUnspecified;
            }
        }
    }
}
