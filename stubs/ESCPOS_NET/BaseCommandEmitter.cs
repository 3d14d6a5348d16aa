// Stand-in for the ESC/POS command emitter base class (ESC-POS-.NET's BaseCommandEmitter) in the namespace
// where Qualatra.Infrastructure's EPSON looks for it. Only PrintImage, which the app calls, emitting real
// ESC/POS raster bytes: the image is flattened on white, made grey, Stucki-dithered and packed 1 bit a dot
// (black = 1, leftmost dot in the high bit, rows padded to whole bytes).
//   legacy:  GS v 0 m xL xH yL yH d1..dk          (m = 0, x in bytes, y in dots)
//   else:    GS ( L / GS 8 L  fn 112 (store the raster, scale 1 when isHiDpi else 2), then GS ( L fn 50 (print)
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Qualatra.Infrastructure.ImagePrinting
{
    public abstract class BaseCommandEmitter
    {
        private const byte GS = 0x1D;

        public virtual byte[] PrintImage(byte[] image, bool isHiDpi, bool isLegacy = false)
        {
            using var img = Image.Load<Rgba32>(image);
            img.Mutate(x => x.BackgroundColor(Color.White).Grayscale().BinaryDither(KnownDitherings.Stucki));
            int rowBytes = (img.Width + 7) / 8, height = img.Height;
            var raster = new byte[rowBytes * height];
            img.ProcessPixelRows(rows => {
                for (int y = 0; y < rows.Height; y++) {
                    var row = rows.GetRowSpan(y);
                    for (int x = 0; x < row.Length; x++)
                        if (row[x].R == 0 && row[x].G == 0 && row[x].B == 0) raster[y * rowBytes + x / 8] |= (byte)(0x80 >> (x % 8));
                }
            });

            var bytes = new List<byte>();
            if (isLegacy) {
                bytes.AddRange(new byte[] { GS, (byte)'v', (byte)'0', 0, (byte)rowBytes, (byte)(rowBytes >> 8), (byte)height, (byte)(height >> 8) });
            } else {
                int width = rowBytes * 8, scale = isHiDpi ? 1 : 2, length = 10 + raster.Length;
                bytes.AddRange(length <= 0xFFFF
                    ? new byte[] { GS, (byte)'(', (byte)'L', (byte)length, (byte)(length >> 8) }
                    : new byte[] { GS, (byte)'8', (byte)'L', (byte)length, (byte)(length >> 8), (byte)(length >> 16), (byte)(length >> 24) });
                bytes.AddRange(new byte[] { 48, 112, 48, (byte)scale, (byte)scale, 49, (byte)width, (byte)(width >> 8), (byte)height, (byte)(height >> 8) });
            }
            bytes.AddRange(raster);
            if (!isLegacy) bytes.AddRange(new byte[] { GS, (byte)'(', (byte)'L', 2, 0, 48, 50 });
            return bytes.ToArray();
        }
    }
}
