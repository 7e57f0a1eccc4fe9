/*
 * Makes a grayscale copy of a bitmap by drawing it through a GDI+ color matrix. The source is only
 * read, and the caller must dispose the returned bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace CrossCutting.Extensions;

public static class BitmapExtension
{
    public static Bitmap ToGrayscale(this Bitmap original)
    {
        var grayscale = new Bitmap(original.Width, original.Height);

        using var graphics = Graphics.FromImage(grayscale);
        // All three color columns are equal, so R, G and B each get 0.3R+0.59G+0.11B. The weights
        // sum to 1, so pure red 255 becomes about 76 and white stays white.
        var colorMatrix = new ColorMatrix(
        [
            [0.3f, 0.3f, 0.3f, 0, 0],             // R
            [0.59f, 0.59f, 0.59f, 0, 0],          // G
            [0.11f, 0.11f, 0.11f, 0, 0],          // B
            [0, 0, 0, 1, 0],                      // A
            [0, 0, 0, 0, 1]
        ]);

        using var attr = new ImageAttributes();
        attr.SetColorMatrix(colorMatrix);

        graphics.DrawImage(
            original,
            new Rectangle(0, 0, original.Width, original.Height),
            0, 0, original.Width, original.Height,
            GraphicsUnit.Pixel,
            attr);

        return grayscale;
    }
}
