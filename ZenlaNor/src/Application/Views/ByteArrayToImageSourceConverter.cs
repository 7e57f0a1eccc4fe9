/*
 * Turns bound image bytes into a frozen BitmapImage, and gives null for any other value or an
 * empty array.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Application.Views;

/// <summary>
/// Mostra o logo da academia (bytes da imagem) num Image; sem bytes, nenhuma imagem.
/// </summary>
public class ByteArrayToImageSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not byte[] bytes || bytes.Length == 0)
            return null;

        BitmapImage image = new BitmapImage();
        image.BeginInit();
        // OnLoad decodes the whole stream during EndInit, so the image no longer needs it.
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = new MemoryStream(bytes);
        image.EndInit();
        // Frozen, the image is read-only and can be used from other threads.
        image.Freeze();
        return image;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only one-way bindings are supported.
        throw new NotSupportedException();
    }
}
