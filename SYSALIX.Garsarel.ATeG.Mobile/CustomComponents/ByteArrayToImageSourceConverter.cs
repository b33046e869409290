/*
 * Converts a bound value, read as Base64 text through ToString, into an ImageSource; a null value
 * gives a null source, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource imageSource = null;
            if (value != null)
            {
                byte[] bytesImagem = System.Convert.FromBase64String(value.ToString());
                // The lambda opens a new MemoryStream over the same decoded bytes each time the
                // image source asks for its stream.
                imageSource = ImageSource.FromStream(() => new MemoryStream(bytesImagem));
            }
            return imageSource;          
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
