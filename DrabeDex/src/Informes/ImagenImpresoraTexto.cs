/*
 * Turns a one-bit image into printer bytes and writes them to an Impresora's port. CrearMapaBits
 * reads each pixel through MapaDeBits into a flat row-major bool array, and CrearMapaBytes packs
 * it eight rows at a time into column bytes. GrabarImagen transposes MapaBytes, puts a seven-byte
 * header with the size in front and writes everything in one call. It reads FNumColumnas and
 * FNumFilas, so these must match MapaBytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace Informes
{
    public class ImagenImpresoraTexto
    {   
        private const double MAX_WIDTH = 500;
        private byte[] FMapaBytes;
        private int FNumColumnas;
        private int FNumFilas;
        private bool FInvertirBits = false;

        public byte[] MapaBytes
        {
            get { return FMapaBytes; }
            set { FMapaBytes = value; }
        }

        #region Métodos privados

        private bool[] CrearMapaBits(BitmapSource bi)
        {
            MapaDeBits mapaBits = new MapaDeBits(bi);
            // Sized by BitCount, which equals the pixel count only at one bit per pixel. Entry Y *
            // PixelWidth + X holds pixel (X, Y).
            bool[] bits = new bool[mapaBits.BitCount];
            
            Point p = new Point();
            for (p.Y = 0; p.Y < bi.PixelHeight; p.Y++)
            {
                for (p.X = 0; p.X < bi.PixelWidth; p.X++)
                {
                    bits[p.Y * bi.PixelWidth + p.X] = mapaBits.GetPixel(p);
                }
            }

            if (FInvertirBits) InvertirBits(ref bits);

            return bits;
        }

        /// <summary>
        /// Flips the bits in place and returns the same array.
        /// </summary>
        private bool[] InvertirBits(ref bool[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = !array[i];
            }

            return array;
        }

        /// <summary>
        /// Each output byte packs eight vertically stacked bits of column j, rows 8i to 8i + 7,
        /// with the top row in bit 7. For numColumnas 16, i 1, j 3 and k 2 the index is 3 + 32 +
        /// 128 = 163. One row of numColumnas bytes is appended for each i.
        /// </summary>
        private byte[] CrearMapaBytes(bool[] mapaBits, int numFilas, int numColumnas)
        {
            byte[] mapaBytes = new byte[0];

            int acum = 0;
            int exponente = 7;
            byte[] byteArray = new byte[numColumnas];

            for (int i = 0; i < numFilas; i++)
            {
                for (int j = 0; j < numColumnas; j++)
                {
                    for (int k = 0; k < 8; k++)
                    {
                        int index = j + k * numColumnas;
                        index += numColumnas * 8 * i;

                        if (mapaBits[index])
                            acum += (int)Math.Pow(2, exponente);

                        exponente--;
                    }

                    byteArray[j] = (byte)acum;
                    acum = 0;
                    exponente = 7;
                }

                HelperNumerico.AddBytesToArray(ref mapaBytes, byteArray);
            }
            return mapaBytes;
        }
        #endregion

        public int GrabarImagen(Impresora impresora)
        {
            byte[] mapaAux = new byte[FMapaBytes.Length];

            // Trasponemos los bytes de la imagen
            int j = 0;
            for (int i = 0; i < FNumColumnas; i++)
                for (int x = 0; x < FNumFilas; x++)
                {
                    int pos = FNumColumnas * x + i;
                    mapaAux[j] = FMapaBytes[pos];
                    j++;
                }

            // Ponemos la impresora en modo bitmap
            byte[] PosbInicializa = { 0x1C, 0x71, 1, 0x00, 0x00, 0, 0 };
            // Byte casts keep only the low 8 bits, so 384 columns write 48.
            PosbInicializa[3] = (byte)(FNumColumnas / 8);
            PosbInicializa[5] = (byte)FNumFilas;

            byte[] MemLinea = new byte[0];
            HelperNumerico.AddBytesToArray(ref MemLinea, PosbInicializa);
            HelperNumerico.AddBytesToArray(ref MemLinea, mapaAux);

            impresora.Puerto.Escribir(MemLinea, false);

            // Count of image bytes sent, without the 7 header bytes.
            return mapaAux.Length;
        }

    }
}
