/*
 * Builds an image source from a file path string; a null path, or one that fails the HasValue
 * check, falls back to an image embedded as a resource, and any exception during the build yields
 * null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Qualatra.Core.Extensions;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class ImageFileToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // With a null assembly argument, Xamarin.Forms looks up the embedded resource in
                // the calling assembly.
                return value == null || !((string)value).HasValue() ? ImageSource.FromResource("DeliveryApp.Resources.noimage.png", (System.Reflection.Assembly)null) : ImageSource.FromFile((string)value);
            }
            catch
            {
                return null;
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
