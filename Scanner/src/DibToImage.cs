using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace TwainScennerTesting
{
    public static class DibToImage
    {
        /// <summary>
        /// Builds a Bitmap from a packed DIB in memory (BITMAPINFOHEADER, colour table, bits) by
        /// putting a BMP file header in front of it.
        /// </summary>
        public static Bitmap WithStream(IntPtr dibPtr)
        {
            int headerSize = Marshal.ReadInt32(dibPtr, 0);
            int width = Marshal.ReadInt32(dibPtr, 4);
            int height = Math.Abs(Marshal.ReadInt32(dibPtr, 8));
            int bitCount = Marshal.ReadInt16(dibPtr, 14);
            int compression = Marshal.ReadInt32(dibPtr, 16);
            int imageSize = Marshal.ReadInt32(dibPtr, 20);
            int colorsUsed = Marshal.ReadInt32(dibPtr, 32);

            if (colorsUsed == 0 && bitCount <= 8)
                colorsUsed = 1 << bitCount;
            int colorTableSize = colorsUsed * 4;
            // BI_BITFIELDS with the plain 40-byte header keeps three colour masks after it.
            if (compression == 3 && headerSize == 40)
                colorTableSize += 12;
            if (imageSize == 0)
                imageSize = (width * bitCount + 31) / 32 * 4 * height;

            int dibSize = headerSize + colorTableSize + imageSize;
            const int fileHeaderSize = 14;
            var bmp = new byte[fileHeaderSize + dibSize];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            BitConverter.GetBytes(fileHeaderSize + headerSize + colorTableSize).CopyTo(bmp, 10);
            Marshal.Copy(dibPtr, bmp, fileHeaderSize, dibSize);

            // The stream has to stay open for as long as the bitmap is used.
            return new Bitmap(new MemoryStream(bmp));
        }
    }
}
