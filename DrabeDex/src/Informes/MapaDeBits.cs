/*
 * Copies a BitmapSource's pixels into a byte array in the constructor and reads single pixels as
 * bits, eight per byte, which is the layout of a one-bit-per-pixel image.
 */
using System;
using System.Windows.Media.Imaging;
using System.Drawing;

namespace Informes
{
    public class MapaDeBits
    {
        public int BitCount
        {
            get { return FBitCount; }
        }

        byte[] pixels;
        int FStride, FBitCount;
        BitmapSource FSource;

        public int Stride
        {
            get { return FStride; }
        }

        public MapaDeBits(BitmapSource source)
        {
            FSource = source;
            FBitCount = FSource.PixelHeight * FSource.PixelWidth * FSource.Format.BitsPerPixel;

            int bytesPerPixel = (FSource.Format.BitsPerPixel + 7) / 8;
            // At one bit per pixel bytesPerPixel is 1, so a width of 20 gives (20 + 7) / 8 = 3
            // bytes per row.
            FStride = (FSource.PixelWidth * bytesPerPixel + 7) / 8;

            pixels = new byte[FStride * FSource.PixelHeight];
            FSource.CopyPixels(pixels, FStride, 0);
        }

        /// <summary>
        /// Pixel X is bit X % 8 of byte X / 8 in row Y, counted from the most significant bit.
        /// </summary>
        public bool GetPixel(Point pos)
        {
            int byteIndex = pos.Y * FStride;
            byteIndex += pos.X / 8;
            int bitIndex = pos.X % 8;

            byte valorByte = pixels[byteIndex];

            bool[] vBits = GetBits(valorByte);
            return vBits[bitIndex];
        }

        /// <summary>
        /// Fills from the low bit upward into bits[7] down to bits[0], so bits[0] is the highest
        /// bit. For example, 160 gives true only at indices 0 and 2.
        /// </summary>
        private bool[] GetBits(byte valorByte)
        {
            int val = valorByte;
            bool[] bits = new bool[8];

            for (int i = 7; i > 1; i--)
            {
                bits[i] = Convert.ToBoolean(val % 2);
                val = val / 2;
            }
            bits[1] = Convert.ToBoolean(val % 2);
            bits[0] = Convert.ToBoolean(val / 2);

            return bits;
        }
    }
}
