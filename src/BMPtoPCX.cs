using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace LabelPrinter
{
    /// <summary>
    /// Turns the 1-bit label image into a PCX file, the graphic that BuildPrintData downloads
    /// with ~DG.
    /// </summary>
    public class BMPtoPCX
    {
        /// <summary>The 1 bit a pixel image, as ConvertToMonochrome makes it (a set bit is white).</summary>
        public Bitmap BmpImage { get; set; }

        /// <summary>
        /// The image as PCX file bytes: the 128-byte ZSoft header (version 5, run-length encoded,
        /// 1 bit a pixel, one plane, an even number of bytes a line), then each line encoded.
        /// </summary>
        public byte[] GetPcxByte()
        {
            int width = BmpImage.Width;
            int height = BmpImage.Height;
            int bytesPerLine = ((width + 7) / 8 + 1) & ~1;
            byte[] header = new byte[128];
            header[0] = 0x0A;
            header[1] = 5;
            header[2] = 1;
            header[3] = 1;
            WriteWord(header, 8, width - 1);
            WriteWord(header, 10, height - 1);
            WriteWord(header, 12, (int)BmpImage.HorizontalResolution);
            WriteWord(header, 14, (int)BmpImage.VerticalResolution);
            // Palette entry 0 black, entry 1 white.
            header[19] = header[20] = header[21] = 0xFF;
            header[65] = 1;
            WriteWord(header, 66, bytesPerLine);
            WriteWord(header, 68, 1);
            List<byte> pcx = new List<byte>(header);

            BitmapData data = BmpImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format1bppIndexed);
            byte[] line = new byte[data.Stride];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, line, 0, data.Stride);
                // Runs of up to 63 equal bytes become a count byte (0xC0 | n) and the value; a
                // single byte below 0xC0 stands for itself.
                int x = 0;
                while (x < bytesPerLine)
                {
                    int run = 1;
                    while (x + run < bytesPerLine && run < 63 && line[x + run] == line[x])
                    {
                        run++;
                    }
                    if (run > 1 || line[x] >= 0xC0)
                    {
                        pcx.Add((byte)(0xC0 | run));
                    }
                    pcx.Add(line[x]);
                    x += run;
                }
            }
            BmpImage.UnlockBits(data);
            return pcx.ToArray();
        }

        private static void WriteWord(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
        }
    }
}
