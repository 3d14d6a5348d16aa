/*
 * Turns an RGBA image into packed rows with one bit per pixel. The image is optionally shrunk to
 * fit the given bounds, put on a white background, grayscaled and Stucki-dithered. For non-raster
 * output it is also rotated and flipped. Each pure black pixel then becomes a set bit.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Qualatra.Infrastructure.Extensions
{
    public static class ImageSharpExtensions
    {
        public static byte[] ToSingleBitPixelByteArray(this Image<Rgba32> image, bool rasterFormat = true, int? maxWidth = null,
            int? maxHeight = null, float threshold = .5f)
        {
            // Mutate changes the caller's image in place, so the passed image is left resized and
            // dithered.
            image.Mutate(sp =>
            {
                if (maxWidth != null || maxHeight != null)
                {
                    // A missing bound becomes int.MaxValue, so with ResizeMode.Max only the given
                    // side limits the size, and the aspect ratio is kept.
                    var resizeOptions = new ResizeOptions
                    {
                        Mode = ResizeMode.Max,
                        Size = new SixLabors.ImageSharp.Size(maxWidth.GetValueOrDefault(int.MaxValue),
                            maxHeight.GetValueOrDefault(int.MaxValue))
                    };
                    sp.Resize(resizeOptions);
                }
                sp.BackgroundColor(Color.White).Grayscale().BinaryDither(KnownDitherings.Stucki);
                if (rasterFormat)
                    return;
                sp.Rotate(RotateMode.Rotate90);
                sp.Flip(FlipMode.Horizontal);
            });

            return image.ImageTo1BitPixelByteArray();
        }

        private static byte[] ImageTo1BitPixelByteArray(this Image<Rgba32> image)
        {
            // Rows are padded to whole bytes. Because + binds before &, a width of 10 gives (17 &
            // -8) / 8 = 2 bytes per row.
            int rowWidth = (image.Width + 7 & -8) / 8;
            byte[] imageData = new byte[rowWidth * image.Height];
            image.ProcessPixelRows(sp =>
            {
                for (int height = 0; height < sp.Height; height++)
                {
                    var pixelOfLine = sp.GetRowSpan(height);
                    int count = height * rowWidth;
                    for (int i = 0; i < pixelOfLine.Length; i++)
                    {
                        // Bits are filled most significant first: pixel 0 sets 0x80 in the row's
                        // first byte, and pixel 9 sets 0x40 in the second. IsFilled ignores alpha.
                        bool pixelIsFilled = pixelOfLine[i].IsFilled();
                        if (pixelIsFilled)
                            imageData[count + i / 8] |= (byte)(1 << 7 - i % 8);
                    }
                }
            });

            return imageData;
        }

        /// <summary>
        ///     True: Réprésente un noir pur.
        /// </summary>
        private static bool IsFilled(this Rgba32 pixel)
        {
            return pixel.R == 0x0 && pixel.G == 0x0 && pixel.B == 0x0;
        }
    }
}
